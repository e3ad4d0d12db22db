/*
 * Holds the saved progress for one periodical: local and online ProgressRecords plus the
 * periodical's start and end dates. It converts this to and from the per-periodical JSON that
 * AwardRecordDataModel stores. Dates come from ScenarioManager's periodical when the ID is known
 * there, and are read from saved JSON only otherwise. ProgressRecord stores whether undo was used,
 * the attempt count and the award as an int.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.View
{
    public class PeriodicalAwardRecord
    {
		public PeriodicalAwardRecord(string periodicalObjectID)
		{
			this.PeriodicalObjectID = periodicalObjectID;

			// An unknown ID leaves both dates null, and the JSON constructor then reads them from
			// the saved data.
			Periodical periodical = ScenarioManager.GetPeriodicalByID(periodicalObjectID);
			if (periodical != null)
			{
				this.StartDate = periodical.StartDate;
				this.EndDate = periodical.EndDate;
            }
		}

		public PeriodicalAwardRecord(string periodicalObjectID, JSONObject jsonObject)
			: this(periodicalObjectID)
		{
            // Either progress block may be absent, which leaves that property null.
            if (jsonObject.ContainsKey("local"))
            {
                var localJson = jsonObject.GetObject("local");
                this.LocalProgress = new ProgressRecord(localJson);
            }

            if (jsonObject.ContainsKey("online"))
            {
                var onlineJson = jsonObject.GetObject("online");
                this.OnlineProgress = new ProgressRecord(onlineJson);
			}

            if (!StartDate.HasValue)
            {
                // Saved dates are used only when both keys exist and the periodical lookup
                // supplied neither date.
                if (!EndDate.HasValue && jsonObject.ContainsKey("startDate") && jsonObject.ContainsKey("endDate"))
                {
    				// legacy attempts at storing date-based values
    				System.Int64 startDateBinary = (System.Int64)jsonObject.GetNumber("startDate");
    				this.StartDate = DateTime.FromBinary(startDateBinary);

    				System.Int64 endDateBinary = (System.Int64)jsonObject.GetNumber("endDate");
    				this.EndDate = DateTime.FromBinary(endDateBinary);
                }
			}
		}

		public string PeriodicalObjectID { get; private set; }
		public DateTime? StartDate { get; private set; }
		public DateTime? EndDate { get; private set; }
		public ProgressRecord LocalProgress { get; set; }
        public ProgressRecord OnlineProgress { get; set; }

		public JSONObject ToJSON()
		{
			JSONObject jsonObject = new JSONObject();

            if (LocalProgress != null)
            {
                jsonObject["local"] = LocalProgress.ToJSON();
            }

            if (OnlineProgress != null)
            {
			    jsonObject["online"] = OnlineProgress.ToJSON();
            }

            if (StartDate != null)
            {
                // Each date is stored as its DateTime.ToBinary value in a JSON number and read
                // back with DateTime.FromBinary.
                jsonObject["startDate"] = (System.Double)StartDate.Value.ToBinary();
            }

            if (EndDate != null)
            {
                jsonObject["endDate"] = (System.Double)EndDate.Value.ToBinary();
            }

			return jsonObject;
		}
    }

    public class ProgressRecord
    {
        public ProgressRecord()
        {
            this.UsedUndo = false;
            this.NumberOfAttempts = 0;
            this.Award = ScenarioManager.PeriodicalAward.None;
        }

        public ProgressRecord(JSONObject jsonObject)
        {
            this.UsedUndo = jsonObject.GetBoolean("usedUndo");
            this.NumberOfAttempts = (int)jsonObject.GetNumber("attempts");
            // The award is stored as the enum's integer value and cast back here, matching the int
            // that ToJSON writes.
            this.Award = (ScenarioManager.PeriodicalAward)(int)jsonObject.GetNumber("award");
        }

        public bool UsedUndo { get; set; }
        public int NumberOfAttempts { get; set; }
        public ScenarioManager.PeriodicalAward Award { get; set; }

        public JSONObject ToJSON()
        {
            return new JSONObject
            {
                { "usedUndo", this.UsedUndo },
                { "attempts", this.NumberOfAttempts },
                { "award", (int)this.Award },
            };
        }
    }
}
