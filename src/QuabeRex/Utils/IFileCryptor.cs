namespace QuabeRex.Utils
{
    /// <summary>Turns a file's plain bytes into the bytes kept on disk and back (FileUtil's cryptor).</summary>
    public interface IFileCryptor
    {
        byte[] Encrypt(byte[] data);

        byte[] Decrypt(byte[] data);
    }
}
