/*
 * Recovery action kinds; IniciarServicoCommand casts RestartService to int for SC_ACTION.Type.
 */
namespace dormeLio.SAT.Updater.Manual.Windows
{
    public enum SC_ACTION_TYPE
    {
        None = 0,
        RestartService = 1,
        RebootComputer = 2,
        Run_Command = 3,
    }
}
