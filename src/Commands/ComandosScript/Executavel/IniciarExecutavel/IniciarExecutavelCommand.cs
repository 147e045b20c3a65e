/*
 * Starts a program from a resolved folder unless a process with the same name is already running.
 * The running check uses the file name without its extension, because process names carry no
 * extension. A program already running is reported and gives Success false. A program that was not
 * running is launched and gives Success true.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using dormeLio.SAT.Updater.Manual.Configuration;

namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Executavel.IniciarExecutavel
{
    public class IniciarExecutavelCommand : CommandBase<IniciarExecutavelCommandResult>
    {
        public IniciarExecutavelCommand(string caminhoExecutavel, string nomeExecutavel)
        {
            this.NomeExecutavel = nomeExecutavel;
            this.CaminhoExecutavel = ConfigurationConstants.ReplaceVariableByFolderValue(caminhoExecutavel);
            PathExecutavel = Path.Combine(CaminhoExecutavel, NomeExecutavel);
        }

        protected string CaminhoExecutavel { get; private set; }
        protected string NomeExecutavel { get; private set; }
        protected string PathExecutavel { get; private set; }
        
        protected override async Task ExecuteCoreAsync(IniciarExecutavelCommandResult result)
        {
            // For example, "App.exe" is looked up as "App". Any running process with that name
            // blocks the start, whatever folder it was launched from.
            if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(this.NomeExecutavel)).Length == 0)
            {
                Process.Start(new ProcessStartInfo(this.PathExecutavel));
                Console.WriteLine("O processo " + this.NomeExecutavel + " foi iniciado com sucesso.");
                result.Success = true;
            }
            else
            {
                Console.WriteLine("O " + this.NomeExecutavel + " já está em execução.");
                result.Success = false;
            }
        }
    }
}
