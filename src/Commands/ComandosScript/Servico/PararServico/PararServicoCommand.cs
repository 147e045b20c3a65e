/*
 * Stops a Windows service by name through ServiceController and reports the outcome in the
 * result's Success flag instead of throwing for the common failures. A stoppable service is sent a
 * stop request and then waited on for up to 120 seconds. A service that can't be stopped is
 * reported with its current status. Lookup and Win32 errors are caught and turned into Success =
 * false with a red console message.
 */
using System;
using System.Threading.Tasks;
using System.ServiceProcess;
using dormeLio.SAT.Updater.Manual.Configuration;
using System.ComponentModel;

namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Servico.PararServico
{
    public class PararServicoCommand : CommandBase<PararServicoCommandResult>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="nomeServico">Nome do serviço</param>
        /// <param name="nomeExecutavel">Nome do executável associado</param>
        public PararServicoCommand(String nomeServico, String nomeExecutavel)
        {
            NomeServico = nomeServico;
            NomeExecutavel = nomeExecutavel;
        }

        /// <summary>
        /// Nome do serviço
        /// </summary>
        protected String NomeServico { get; private set; }

        /// <summary>
        /// Nome do executável associado
        /// </summary>
        protected String NomeExecutavel { get; private set; }

        /// <summary>
        /// Executa o comando Async
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected async override Task ExecuteCoreAsync(PararServicoCommandResult result)
        {
            try
            {
                using (ServiceController service = new ServiceController(NomeServico))
                {
                    // CanStop is false when the service is already stopped or doesn't accept stop
                    // requests, so an already stopped service gives Success = false, not a silent
                    // success. Reading it for an unknown service name raises
                    // InvalidOperationException, which the first catch below handles.
                    if (service.CanStop)
                    {
                        Console.WriteLine("Parando o serviço " + NomeServico);
                        Console.WriteLine("Aguardando 120 segundos pelo status de Stopped...");

                        service.Stop();
                        // Blocks the thread until the service reaches Stopped. If 120 seconds pass
                        // first, WaitForStatus throws System.ServiceProcess.TimeoutException,
                        // which neither catch below handles, so it goes to the caller.
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(120));
                        Console.WriteLine("Serviço " + NomeServico + " parado com sucesso.");

                        result.Success = true;
                    }
                    else
                    {
                        Console.WriteLine("O serviço " + NomeServico + " não pode ser parado. Status do serviço:" + service.Status.ToString());
                        result.Success = false;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // The red color is not reset here, so later console output stays red until
                // something else changes it.
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Serviço " + NomeServico + " não encontrado. Mais detalhes:" + ex.Message);
                result.Success = false;
            }
            catch (Win32Exception ex)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Erro ao parar o serviço " + NomeServico + ". Mais detalhes:" + ex.Message);
                result.Success = false;
            }


        }
    }
}
