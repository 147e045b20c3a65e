/*
 * A 64-bit Luid paired with a 32-bit Attributes value, as a plain struct.
 */
namespace dormeLio.SAT.Updater.Manual.Windows
{
    public struct LUID_AND_ATTRIBUTES
    {
        public long Luid;
        public int Attributes;
    }
}
