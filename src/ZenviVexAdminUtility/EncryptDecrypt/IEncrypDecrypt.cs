namespace ZenviVexAdminUtility.EncryptDecrypt
{
    /// <summary>
    /// Reversible encryption that gives the same output for the same input, so stored values can
    /// be compared with a freshly encrypted one inside a query.
    /// </summary>
    public interface IEncrypDecrypt
    {
        string Encrypt(string value);
        string Decrypt(string value);
    }
}
