using System;

namespace dormeLio.SAT.Updater.Manual.Helper
{
    /// <summary>
    /// Barra de progresso em texto no console, redesenhada na mesma linha a cada Report. Pode ser
    /// chamada de outras threads, como as dos eventos do WebClient.
    /// </summary>
    public class ProgressBar : IDisposable
    {
        private const int TamanhoBarra = 40;
        private readonly object _lock = new object();
        private int _percentualExibido = -1;
        private bool _finalizada;

        /// <summary>
        /// Informa a fração concluída, de 0 a 1. Só redesenha quando o percentual exibido muda, para
        /// que o log da execução continue legível.
        /// </summary>
        public void Report(double valor)
        {
            int percentual = (int)(Math.Max(0, Math.Min(1, valor)) * 100);

            lock (_lock)
            {
                if (_finalizada || percentual == _percentualExibido)
                {
                    return;
                }

                _percentualExibido = percentual;
                int preenchido = percentual * TamanhoBarra / 100;
                Console.Write("\r[" + new string('#', preenchido) + new string('-', TamanhoBarra - preenchido) + "] " + percentual + "%");
            }
        }

        /// <summary>
        /// Encerra a barra e passa para a próxima linha, para que a mensagem seguinte comece limpa.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                if (!_finalizada && _percentualExibido >= 0)
                {
                    Console.WriteLine(string.Empty);
                }

                _finalizada = true;
            }
        }
    }
}
