/*
 * One recovery step: Type holds an SC_ACTION_TYPE value and Delay holds milliseconds.
 */
namespace dormeLio.SAT.Updater.Manual.Windows
{
    public struct SC_ACTION
    {
        public int Type;
        public int Delay;
    }
}
