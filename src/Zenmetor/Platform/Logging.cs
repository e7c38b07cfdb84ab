/*
 * Writes a line of text to standard output.
 */
using System;

namespace Zenmetor.Platform
{
    public static class Logging
    {
        public static void LogToConsole( String text )
        {
            Console.WriteLine( text );
        }
    }
}
