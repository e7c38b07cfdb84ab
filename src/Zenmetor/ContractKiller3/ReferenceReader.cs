/*
 * Builds a Reference from the default offline config, either from its XML text or from a binary
 * file beside it. Each builder runs parsing, post-load processing and entity refresh in that
 * order, either blocking or chained as operations.
 */
using System.IO;
using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3
{
    public static class ReferenceReader
    {
        #region ReadDefaultOffline

        public static Stream ReadDefaultOffline()
        {
            // Loads GameProperties on every call and copies the config text into a UTF-8 memory
            // stream owned by the caller.
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(GameProperties.Load().DefaultOfflineConfig.text));
        }

        public static Stream ReadDefaultOfflineOverride()
        {
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(GameProperties.Load().DefaultOfflineOverride.text));
        }

        /// <summary>
        /// Any failure to open the file, such as a missing file, returns null instead of throwing.
        /// </summary>
        public static Stream ReadDefaultOfflineBinary()
        {
            try
            {
                var path = GameProperties.Load().DefaultOfflineConfigPath + ".bin";
                return File.OpenRead(path);
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        public static Reference ParseBinary(Stream data)
        {
            BinaryReference reference = new BinaryReference();
            reference.ParseTablesInRow(data);
            reference.PostLoadProcessInRow();
            reference.RefreshEntitiesInRow();
            return reference;
        }

        /// <summary>
        /// A missing binary file gives an operation that already failed with an IOException.
        /// Otherwise the stream is disposed once parsing ends, before post-load processing, and the
        /// operation's result is the reference.
        /// </summary>
        public static IFunc<Reference> ReadDefaultOfflineBinaryOp()
        {
            var binaryStream = ReadDefaultOfflineBinary();
            if (binaryStream == null)
            {
                return Operation.ConstantFunc<Reference>(null, new IOException("The default offline binary config could not be opened"));
            }
            var reference = new BinaryReference();
            return reference.ParseTables(binaryStream)
                .Do(op => binaryStream.Dispose())
                .Chain(op => reference.postLoadProcess())
                .Chain(op => reference.RefreshEntities())
                .WithResult((op, op2) => (Reference) reference);
        }

        /// <summary>
        /// XML path: uses the base Reference parser rather than BinaryReference, with the same
        /// three steps run blocking.
        /// </summary>
        public static Reference ReadDefaultOfflineAndParse()
        {
            var stream = ReadDefaultOffline();
            Reference configReference = new Reference();
            configReference.ParseTablesInRow(stream);
            configReference.PostLoadProcessInRow();
            configReference.RefreshEntitiesInRow();
            return configReference;
        }
        #endregion ReadDefaultOffline
    }
}
