/*
 * Holds one day's forecast returned by the weather controller's GET action.
 */
namespace webpay
{
    public class WeatherForecast
    {
        public DateTime Date { get; set; }

        public int TemperatureC { get; set; }

        public string? Summary { get; set; }
    }
}
