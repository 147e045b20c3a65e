/*
 * Kills every running process whose name matches the given executable name. It reports success
 * whether or not any process was found.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Executavel.PararExecutavel
{
    public class PararExecutavelCommand : CommandBase<PararExecutavelCommandResult>
    {
        public PararExecutavelCommand(string nomeExecutavel)
        {
            // Removes ".exe" in any letter case, wherever it occurs. For example, "App.EXE"
            // becomes "App", which matches the form GetProcessesByName expects.
            this.NomeExecutavel = Regex.Replace(nomeExecutavel, @"\.exe", "", RegexOptions.IgnoreCase);
        }

        protected string NomeExecutavel { get; private set; }

        protected override async Task ExecuteCoreAsync(PararExecutavelCommandResult result)
        {
            Process[] processList = Process.GetProcessesByName(this.NomeExecutavel);

            if (processList.Length > 0)
            {
                foreach (Process process in processList)
                {
                    // There is no catch here, so an exception from Kill leaves this method. Any
                    // processes later in the list are then left running.
                    process.Kill();
                }

                Console.WriteLine("O processo " + this.NomeExecutavel + " foi encerrado com sucesso");
                result.Success = true;
            }
            else
            {
                Console.WriteLine("Não foi encontrado o processo " + this.NomeExecutavel + " em execução.");
                // Finding no process still counts as success, because the program is not running
                // either way.
                result.Success = true;
            }
        }
    }
}
