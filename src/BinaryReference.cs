/*
 * Connects the binary reader to a Reference. Both parse entry points pass the stream to
 * BinaryConfigReader with a Context bound to this instance, and that Context links each entity it
 * receives back to this reference and registers it under its runtime type and id.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Zenmetor.AOps;
using Zenmetor.AOps.Coroutines;
using Zenmetor.StringInterning;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

[Serializable]
public class BinaryReference : Reference
{
    public override IOperation ParseTables(Stream stream)
    {
        // coroutineStarter comes from the base Reference and drives the frame-spread read.
        return BinaryConfigReader.Read(stream, new Context(this), coroutineStarter);
    }

    public override void ParseTablesInRow(Stream stream)
    {
        BinaryConfigReader.ReadInRow(stream, new Context(this));
    }

    private class Context : BinaryConfigReader.IContext
    {
        private readonly BinaryReference _reference;

        public Context(BinaryReference reference)
        {
            _reference = reference;
        }

        public void OnNewEntityRef(EntityRef entityRef)
        {
            entityRef.reference = _reference;
            _reference.AddRef(entityRef.GetType(), entityRef, entityRef.id);
        }
    }
}
