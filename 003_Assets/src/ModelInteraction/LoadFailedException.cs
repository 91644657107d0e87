/*
 * An exception that carries only a Reason value, set by its one constructor; no message is passed
 * to the base exception.
 */
using System;

namespace ModelInteraction
{
    public class LoadFailedException : System.Exception
    {
        public enum Reason
        {
            Unknown = 0,
            gltfNotSupportedCompression,
            NotSupportedTiffTextureFile
        }

        public Reason reason;

        public LoadFailedException(Reason _reason)
        {
            reason = _reason;
        }

    }

}
