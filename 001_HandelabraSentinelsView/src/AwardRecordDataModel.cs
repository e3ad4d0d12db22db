/*
 * Keeps per-periodical award records keyed by object ID and stores them as JSON under the key
 * "periodicalAwards" in awards.json. The constructor reads that file, from Steam Cloud or from
 * Application.persistentDataPath depending on UseSteamCloud. It passes any non-empty text to
 * LoadFromJSON, which rebuilds the dictionary from PeriodicalAwardRecord objects. Save reverses
 * that path: ToJSON serializes each record, and the text is written back to the same place.
 * Callers read or add records through GetPeriodicalAwardRecord, and changes reach storage only
 * when Save is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using Boomlagoon.JSON;
using Steamworks;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.View
{
	public class AwardRecordDataModel
	{
        const string AwardFileName = "awards.json";

        /// <summary>
        /// Maps a periodical's object ID to its record. LoadFromJSON and GetPeriodicalAwardRecord
        /// fill it, and ToJSON writes it out.
        /// </summary>
        [NonSerialized]
		Dictionary<string, PeriodicalAwardRecord> _periodicalAwards = new Dictionary<string, PeriodicalAwardRecord>();
		
		
		public AwardRecordDataModel()
		{
            // Stays null when no file exists or reading fails, and then the model starts with no
            // records.
            string text = null;

            // Loading
            if (UseSteamCloud)
            {
                try
                {
                	if (SteamRemoteStorage.FileExists(AwardFileName))
                	{
                		int fileSize = SteamRemoteStorage.GetFileSize(AwardFileName);

                		Debug.Log("File size: " + fileSize );
                		byte[] data = new byte[fileSize];
                		int readBytes = SteamRemoteStorage.FileRead(AwardFileName, data, fileSize);
                		// On a short read, text stays null, so partial bytes are never parsed.
                		if (fileSize != readBytes)
                    	{
                        	Debug.LogWarning("Steam Cloud size should be " + fileSize + " but read " + readBytes);
                    	}
                    	else
                    	{
                        	text = Encoding.UTF8.GetString(data);
                    	}
                	}
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error loading AwardRecordDataModel from Steam Cloud at awards.json");
                    Debug.LogException(ex);
                }
            }
            else
            {
                string path = Path.Combine(Application.persistentDataPath, AwardFileName);
                
                try
                {
                    if (File.Exists(path))
                    {
                        text = File.ReadAllText(path);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error loading AwardRecordDataModel from " + path);
                    Debug.LogException(ex);
                }
            }

            if (!string.IsNullOrEmpty(text))
            {
                this.LoadFromJSON(text);
            }
        }


        /// <summary>
        /// Chooses Steam Cloud or the local file for both loading and saving. The getter returns
        /// false.
        /// </summary>
        static bool UseSteamCloud
        {
            get
            {
                bool useSteamCloud = false;
                return useSteamCloud;
            }
        }

		public bool Save()
		{
            // Stays false when the write throws or Steam reports failure, so a caller can tell the
            // model was not saved.
            bool success = false;

			// Saving
			JSONObject jsonObject = this.ToJSON();
			string text = jsonObject.ToString();

            if (UseSteamCloud)
            {
                try
                {
            		byte[] data = Encoding.UTF8.GetBytes(text);
            		
            		success = SteamRemoteStorage.FileWrite(AwardFileName, data, data.Length);
                    if (!success)
                    {
                        Debug.LogWarning("Failure saving AwardRecordDataModel to Steam Cloud: awards.json");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error saving AwardRecordDataModel to Steam Cloud at awards.json");
                    Debug.LogException(ex);
                }
            }
            else
            {
                string path = Path.Combine(Application.persistentDataPath, AwardFileName);
                try
                {
                    File.WriteAllText(path, text);
                    success = true;
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error saving AwardRecordDataModel to " + path);
                    Debug.LogException(ex);
                }
            }

            return success;
        }
		
		void LoadFromJSON(string jsonText)
		{
			try
			{
                // Clearing first means the dictionary reflects only the parsed text. If parsing
                // throws partway, records added before the failure remain, and the exception is
                // only logged.
                _periodicalAwards.Clear();

                JSONObject jsonObject = JSONObject.Parse(jsonText);
				JSONObject periodicalAwards = jsonObject.GetObject("periodicalAwards");
				foreach(KeyValuePair<string, JSONValue> entry in periodicalAwards)
				{
					// Each key is the periodical ID and each value is that record's JSON object.
					// For example, {"periodicalAwards": {"abc": {"local": {...}}}} yields one
					// record for "abc".
					PeriodicalAwardRecord record = new PeriodicalAwardRecord(entry.Key, entry.Value.Obj);
					_periodicalAwards[entry.Key] = record;
				}
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		JSONObject ToJSON()
		{
			JSONObject jsonObject = new JSONObject();

			var periodicalObject = new JSONObject();
			foreach(var entry in _periodicalAwards)
			{
				periodicalObject[entry.Key] = entry.Value.ToJSON();
			}
			jsonObject["periodicalAwards"] = periodicalObject;

			return jsonObject;
		}

		/// <summary>
		/// Returns the stored record if there is one. Otherwise, when createIfMissing is true, it
		/// creates, stores and returns a new record; when false, an unknown ID gives null.
		/// </summary>
		public PeriodicalAwardRecord GetPeriodicalAwardRecord(string objectID, bool createIfMissing)
		{
			PeriodicalAwardRecord result = null;
			if (_periodicalAwards.ContainsKey(objectID))
			{
				result = _periodicalAwards[objectID];
			}
			else if (createIfMissing)
			{
				result = new PeriodicalAwardRecord(objectID);
				_periodicalAwards[objectID] = result;
			}
			return result;
		}
	}
}
