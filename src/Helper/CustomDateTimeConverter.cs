/*
 * Makes JSON dates use the day-first format dd/MM/yyyy HH:mm:ss with 24-hour time.
 */
using Newtonsoft.Json.Converters;

namespace dormeLio.SAT.Updater.Manual.Helper
{
    public class CustomDateTimeConverter : IsoDateTimeConverter
    {
        public CustomDateTimeConverter()
        {
            DateTimeFormat = "dd/MM/yyyy HH:mm:ss";
        }
    }
}
