using System;
using System.IO;
using System.Text;

namespace dormeLio.SAT.Updater.Manual.Helper
{
    /// <summary>
    /// Classe utilizada para fazer o dump de todo o console em um arquivo.
    /// </summary>
    public class ConsoleFileOutput : TextWriter
    {
        /// <summary>
        /// The log file writer. The original console writer is kept so every write can go to both.
        /// </summary>
        StreamWriter writer;
        TextWriter console;
        public override Encoding Encoding
        {
            get { return encoding; }
        }
        Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// Cria um arquivo output para o console
        /// </summary>
        /// <param name="filePath">Caminho do arquivo em que o dump do console será feito.</param>
        public ConsoleFileOutput(string filePath, TextWriter console, Encoding encoding = null)
        {
            // A null encoding keeps UTF-8.
            if (encoding != null)
            {
                this.encoding = encoding;
            }

            this.console = console;
            // Overwrites any existing file. AutoFlush keeps the log complete even if the process
            // exits abruptly.
            writer = new StreamWriter(filePath, false, this.encoding);
            writer.AutoFlush = true;
        }

        public override void Write(string value)
        {
            // Console.Out is pointed back at the real console for this write, otherwise
            // Console.Write would call back into this writer without end.
            Console.SetOut(console);
            Console.Write(value);
            Console.SetOut(this);
            writer.Write(value);
        }

        public override void WriteLine(string value)
        {
            Console.SetOut(console);

            Console.WriteLine(value);

            writer.WriteLine(value);
            Console.SetOut(this);
        }

        public override void WriteLine()
        {
            // The base WriteLine() writes the new line char by char, which this writer does not
            // pass on.
            WriteLine(string.Empty);
        }

        public override void Flush()
        {
            writer.Flush();
        }

        public override void Close()
        {
            // Closes only the log file, and the real console writer stays open.
            writer.Close();
        }

        new public void Dispose()
        {
            writer.Flush();
            writer.Close();
            writer.Dispose();
            base.Dispose();
        }
    }
}
