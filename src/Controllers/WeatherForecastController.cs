/*
 * Serves five sample forecasts at GET /WeatherForecast, built from random values with no stored
 * data.
 */
using Microsoft.AspNetCore.Mvc;

namespace webpay.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class WeatherForecastController : ControllerBase
    {
        private static readonly string[] Summaries = { "Freezing", "Cool", "Mild", "Warm", "Hot" };

        [HttpGet(Name = "GetWeatherForecast")]
        public IEnumerable<WeatherForecast> Get()
        {
            // Dates run from tomorrow through five days ahead; Next(-20, 55) gives -20 to 54, and
            // the summary is picked independently of the temperature.
            return Enumerable.Range(1, 5).Select(index => new WeatherForecast
            {
                Date = DateTime.Today.AddDays(index),
                TemperatureC = Random.Shared.Next(-20, 55),
                Summary = Summaries[Random.Shared.Next(Summaries.Length)]
            }).ToArray();
        }
    }
}
