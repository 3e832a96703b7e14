/*
 * Holds one hash string as a const, inlined wherever it is used.
 */
namespace Valtanix.Data.Config
{
    public static class ConfigHash
    {
        public const string HashValue = "dbe4641147b542068a0bc584ec142ef1";
    }
}
