namespace Utilities
{
    /// <summary> AES key sizes for the encrypted local files. </summary>
    public enum eAESKeySize
    {
        /// <summary>
        /// Values are bit counts. Each divides by 64 into the size byte stored in front of an
        /// encrypted file.
        /// </summary>
        KS128 = 128,
        KS192 = 192,
        KS256 = 256,
    }
}
