/*
 * Returns the server's current local time, and each call also resets the data collector's shutdown
 * counter through DataCollector.ResetShutdownCounter.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using OBRINO_Konfiguration;
using Data_Collector;
using SWTOOLS;

namespace LorbeNex.Controllers
{
    // https://docs.microsoft.com/en-us/aspnet/web-api/overview/getting-started-with-aspnet-web-api/tutorial-your-first-web-api
    [Route("api/[controller]/[action]")]
    public class TimeController : Controller
    {
        [HttpGet]
        public DateTime GetTime()
        {
            DataCollector.ResetShutdownCounter();
            return DateTime.Now;
        }
    }
}
