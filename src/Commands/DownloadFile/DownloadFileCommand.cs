using dormeLio.SAT.Updater.Manual.Helper;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace dormeLio.SAT.Updater.Manual.Commands.DownloadFile
{
    /// <summary>
    /// Downloads one file to a local path while showing progress, and reports success when no error
    /// was seen.
    /// </summary>
    public class DownloadFileCommand : CommandBase<DownloadFileCommandResult>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="fileUrl">Url onde está o arquivo</param>
        /// <param name="pathToSaveFile">Endereço para salvar o arquivo</param>
        /// <param name="deleteIfFileExists">Apagar arquivo caso exista</param>
        public DownloadFileCommand(String fileUrl, String pathToSaveFile, bool deleteIfFileExists = true)
        {
            FileUrl = fileUrl;
            PathToSaveFile = pathToSaveFile;
            DeleteIfFileExists = deleteIfFileExists;
        }

        /// <summary>
        /// Url onde está o arquivo
        /// </summary>
        protected String FileUrl { get; private set; }

        /// <summary>
        /// Endereço para salvar o arquivo
        /// </summary>
        protected String PathToSaveFile { get; private set; }

        /// <summary>
        /// Apagar arquivo caso exista
        /// </summary>
        protected bool DeleteIfFileExists { get; private set; }

        /// <summary>
        /// Marca que a conclusão do Download
        /// </summary>
        private bool _downloadCompleted;

        /// <summary>
        /// Marca que ocorreu um erro para baixar o arquivo
        /// </summary>
        private bool _errorDownloadFile;

        /// <summary>
        /// Executa o comando Async
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected override async Task ExecuteCoreAsync(DownloadFileCommandResult result)
        {
            // The delete happens before the download starts, so the earlier file is gone even if
            // the download then fails.
            if (DeleteIfFileExists)
            {
                if (File.Exists(PathToSaveFile))
                {
                    File.Delete(PathToSaveFile);
                }
            }

            using (var progressBar = new ProgressBar())
            {
                try
                {
                    // Any exception, including a malformed url rejected by the Uri constructor,
                    // only sets the error flag; nothing is rethrown.
                    await DownloadFile(FileUrl, PathToSaveFile, progressBar);
                }
                catch
                {
                    _errorDownloadFile = true;
                }
            }

            if (!_errorDownloadFile)
            {
                result.Success = true;
                Console.WriteLine("Concluído.");
                Console.WriteLine("Arquivo baixado com sucesso...");
            }
            else
            {
                Console.WriteLine("Erro ao baixar o arquivo.");
                result.Success = false;
            }
        }

        /// <summary>
        /// Baixa o arquivo de forma assincrona
        /// </summary>
        /// <param name="url">Url onde está o arquivo</param>
        /// <param name="completePath">Endereço para salvar o arquivo</param>
        /// <param name="progressBar">Barra de progresso de download</param>
        /// <returns></returns>
        private async Task DownloadFile(string url, string completePath, ProgressBar progressBar)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.DownloadProgressChanged += (sender, e) => webClient_DownloadProgressChanged(sender, e, progressBar);
                webClient.DownloadFileCompleted += (sender, e) => webClient_DownloadFileCompleted(sender, e, progressBar);

                Uri uri = new Uri(url);

                // A failed transfer makes this await throw, so the wait loop below is reached only
                // after the transfer ends without an exception.
                await webClient.DownloadFileTaskAsync(uri, completePath);

                // Blocks this thread in 20 ms steps until DownloadFileCompleted sets the flag.
                while (!_downloadCompleted)
                {
                    System.Threading.Thread.Sleep(20);
                }

                // Cleared so that another call on the same instance waits again.
                _downloadCompleted = false;
            }
        }

        /// <summary>
        /// Trata a completude do download de forma assincrona
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="progressBar"></param>
        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e, ProgressBar progressBar)
        {
            _downloadCompleted = true;

            progressBar.Report(1);

            // The completed event carries the transfer error in e.Error instead of throwing it.
            if (e.Error != null)
            {
                _errorDownloadFile = true;
            }
        }

        /// <summary>
        /// Trata a mudanção do progresso de download de forma assincrona
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="progressBar"></param>
        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e, ProgressBar progressBar)
        {
            if (!_downloadCompleted)
            {
                // ProgressPercentage runs from 0 to 100 and the bar takes a fraction, so 45
                // becomes 0.45.
                progressBar.Report((double)e.ProgressPercentage / 100);
            }
            else
            {
                // Progress events that arrive after completion keep the bar full at 1.
                progressBar.Report(1);
            }
        }
    }
}
