/*
 * Starts a Windows service by name, but only when it is stopped or stopping. A stopping service is
 * first given up to 120 seconds to stop, and each start waits up to 120 seconds for Running. If
 * the service does not exist, its status read throws InvalidOperationException. When installation
 * is allowed, the service is then installed from its executable, given restart-on-failure recovery
 * actions and started the same way. A Win32Exception, or any other service state, ends in failure.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;
using System.Threading.Tasks;
using dormeLio.SAT.Updater.Manual.Configuration;
using dormeLio.SAT.Updater.Manual.Windows;

namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Servico.IniciarServico
{
    public class IniciarServicoCommand : CommandBase<IniciarServicoCommandResult>
    {
        public IniciarServicoCommand(string nomeServico, string caminhoExecutavel, string nomeExecutavel, bool instalarSeNecessario)
        {
            this.NomeServico = nomeServico;
            this.CaminhoExecutavel = ConfigurationConstants.ReplaceVariableByFolderValue(caminhoExecutavel);
            this.NomeExecutavel = nomeExecutavel;
            this.PathExecutavel = Path.Combine(CaminhoExecutavel, NomeExecutavel);
            this.InstalarSeNecessario = instalarSeNecessario;
        }

        protected string NomeServico { get; private set; }
        protected string CaminhoExecutavel { get; private set; }
        protected string NomeExecutavel { get; private set; }
        protected string PathExecutavel { get; private set; }
        protected bool InstalarSeNecessario { get; private set; }

        protected override async Task ExecuteCoreAsync(IniciarServicoCommandResult result)
        {


            try
            {
                using (ServiceController sc = new ServiceController(this.NomeServico))
                {
                    // Reading Status is where a service that does not exist throws
                    // InvalidOperationException, sending control to the install branch below.
                    if (sc.Status.Equals(ServiceControllerStatus.Stopped) || sc.Status.Equals(ServiceControllerStatus.StopPending))
                    {
                        if (sc.Status.Equals(ServiceControllerStatus.StopPending))
                        {
                            Console.WriteLine("O serviço " + this.NomeServico + " já está sendo parado. " + "Status:" + sc.Status.ToString());
                            Console.WriteLine("Aguardando 120 segundos pela sua parada...");

                            // If the wait times out, it throws
                            // System.ServiceProcess.TimeoutException. Neither catch below handles
                            // that type.
                            sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(120));

                            Console.WriteLine("Iniciando o serviço " + this.NomeServico);
                            Console.WriteLine("Aguardando 120 segundos pelo status de Running...");

                            sc.Start();
                            sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(120));
                            Console.WriteLine("Serviço iniciado com sucesso.");
                        }
                        else
                        {
                            Console.WriteLine("Iniciando o serviço " + this.NomeServico);
                            Console.WriteLine("Aguardando 120 segundos pelo status de Running...");

                            sc.Start();
                            sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(120));
                            Console.WriteLine("Serviço iniciado com sucesso.");
                        }

                        result.Success = true;
                    }
                    else
                    {
                        // Running, StartPending, Paused or any other state counts as failure; no
                        // start is attempted.
                        Console.WriteLine("O serviço " + this.NomeServico + " não pode ser parado. " + "Status do serviço:" + sc.Status.ToString());
                        result.Success = false;
                    }
                }

            }
            catch (InvalidOperationException ioe)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("O Serviço " + this.NomeServico + " não encontrado. Mais detalhes:" + ioe.Message);
                result.Success = false;

                // Only when the constructor flag allows it does the not-found case go on to
                // install. Otherwise Success stays false.
                if (this.InstalarSeNecessario)
                {
                    Console.WriteLine("Será necessário instalar o serviço " + this.NomeServico);

                    try
                    {
                        Console.WriteLine("Instalando o serviço...");
                        // InstallHelper runs the installers in the given assembly, as installutil
                        // does. The path combines the resolved folder and the executable name.
                        ManagedInstallerClass.InstallHelper(new string[] { this.PathExecutavel });
                        Console.WriteLine("Serviço instalado com sucesso.");
                        Console.WriteLine(Environment.NewLine);

                        // A fresh controller is used for the newly installed service, which is
                        // expected to be Stopped.
                        using (ServiceController sc = new ServiceController(this.NomeServico))
                        {
                            if (sc.Status.Equals(ServiceControllerStatus.Stopped) || sc.Status.Equals(ServiceControllerStatus.StopPending))
                            {
                                if (sc.Status.Equals(ServiceControllerStatus.StopPending))
                                {
                                    Console.WriteLine("O serviço " + this.NomeServico + " já está sendo parado. " + "Status:" + sc.Status.ToString());
                                    Console.WriteLine("Aguardando 120 segundos pela sua parada...");

                                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(120));

                                    Console.WriteLine("Iniciando o serviço " + this.NomeServico);
                                    Console.WriteLine("Aguardando 120 segundos pelo status de Running...");
                                    // Recovery options are set only on this install path, before
                                    // the first start.
                                    this.SetServiceRecoveryOptions(sc);

                                    sc.Start();
                                    sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(120));
                                    Console.WriteLine("Serviço iniciado com sucesso.");
                                }
                                else
                                {
                                    Console.WriteLine("Iniciando o serviço " + this.NomeServico);
                                    Console.WriteLine("Aguardando 120 segundos pelo status de Running...");
                                    this.SetServiceRecoveryOptions(sc);

                                    sc.Start();
                                    sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(120));
                                    Console.WriteLine("Serviço iniciado com sucesso.");
                                }

                                result.Success = true;
                            }
                            else
                            {
                                Console.WriteLine("O serviço " + this.NomeServico + " não pode ser parado. " + "Status do serviço:" + sc.Status.ToString());
                                result.Success = false;
                            }

                        }

                    }
                    catch (Exception)
                    {
                        Console.WriteLine("Ocorreu um erro ao instalar o serviço " + this.NomeServico);
                        result.Success = false;
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception w32e)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Erro ao parar o serviço " + this.NomeServico + ". Mais detalhes:" + w32e.Message);
                result.Success = false;
            }
        }


        private void SetServiceRecoveryOptions(ServiceController sc)
        {
            // Three restart actions with delays of 2000, 4000 and 6000 ms. For example,
            // TimeSpan.FromSeconds(2).TotalMilliseconds is 2000.0, which Convert.ToInt32 turns
            // into 2000.
            var recoveryList = new List<SC_ACTION>();
            recoveryList.Add(new SC_ACTION() { Type = (int)SC_ACTION_TYPE.RestartService, Delay = Convert.ToInt32(TimeSpan.FromSeconds(2).TotalMilliseconds) });
            recoveryList.Add(new SC_ACTION() { Type = (int)SC_ACTION_TYPE.RestartService, Delay = Convert.ToInt32(TimeSpan.FromSeconds(4).TotalMilliseconds) });
            recoveryList.Add(new SC_ACTION() { Type = (int)SC_ACTION_TYPE.RestartService, Delay = Convert.ToInt32(TimeSpan.FromSeconds(6).TotalMilliseconds) });

            try
            {
                // The second value is one hour in seconds: 3600. An exception here is only
                // printed, so the service still starts without recovery options.
                ServiceRecoveryProperty.ChangeRecoveryProperty(sc.ServiceName, recoveryList,
                                Convert.ToInt32(TimeSpan.FromHours(1).TotalSeconds), null, true, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
