/*
 * Exposes the data views of the collector in Program.dc: it lists the configured views, registers
 * one for a device and reads its current datapoint values. Both ID-taking actions pack two numbers
 * into one ID, with the device number in the thousands and the mehrfach value in the remainder.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.AspNetCore.Mvc;
using Data_Collector;

namespace LorbeNex.Controllers
{
    [Route("api/[controller]/[action]/{id}")]
    public class DataViewController : Controller
    {
        [HttpGet]
        public List<DatapointValue> GetDataViewValues(int ID)
        {
            // Returns null before the collector exists, but an empty list when it has no matching
            // view.
            if (Program.dc == null)
                return null;

            // Example: ID 12003 gives DeviceID 12 and mehrfach 3.
            int DeviceID = ID / 1000;
            byte mehrfach = (byte) (ID % 1000);
            DataView_DataPoints DataView = Program.dc.GetDataViewDatapoints(mehrfach, DeviceID);
            List<DatapointValue> val = new List<DatapointValue>();
            if (DataView != null)
            {
                foreach (DatapointValue dp in DataView.DpValues.Values)
                    val.Add(dp);
            }

            return val;
        }

        [HttpGet]
        public List<DataViewInfo> GetDataViewList(int ID)
        {
            // Unlike GetDataViewValues, this blocks the request, polling every 200 ms, until Main
            // has created the collector.
            while (Program.dc == null)
                Thread.Sleep(200);

            List<DataViewInfo> DataViewList = new List<DataViewInfo>();
            foreach (OBRINO_Konfiguration.DataView dpl in Program.dc.OBRINO.DataViews)
            {
                DataViewList.Add(new DataViewInfo(dpl.Name, dpl.ID));
            }

            return DataViewList;
        }

        [HttpPost]
        public void PostDataView(int ID)
        {
            // überschreibe alten Wert in Map
            int DeviceID = ID / 1000;
            byte mehrfach = (byte)(ID % 1000);

            while (Program.dc == null)
                Thread.Sleep(200);

            Program.dc.AddDataView(mehrfach, DeviceID);
        }
    }
}
