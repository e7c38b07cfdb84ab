/*
 * Thrown by Fsm.Enter for an entry point not created by that machine.
 */
using System;

namespace Zenmetor.ObjectFsm
{
    public class InvalidEntryPointException : Exception
    {
    }
}
