/*
 * Keeps a named pair of start and end times in PlayerPrefs and reports the time left until the end
 * and the time since the start. Every property read goes back to PlayerPrefs, so the values
 * persist across runs. Instances built with the same name share the same values.
 */
using System;
using UnityEngine;

namespace SessionSystem
{
    public class DateTracker
    {
        string _trackName;
        public DateTime EndTime => GetSavedEndTime();
        public DateTime StartTime => GetSavedStartTime();
        /// <summary>
        /// Example: right after SetEndTime(2) this is about two hours, and it falls toward zero.
        /// TimeEnded turns true once the end has passed.
        /// </summary>
        public TimeSpan TimeUntilSaveEnd => EndTime.Subtract(DateTime.Now);
        public TimeSpan TimeUntilSaveStart => DateTime.Now.Subtract(StartTime);
        public bool TimeEnded => TimeUntilSaveEnd <= TimeSpan.Zero;

        public DateTracker(string trackName) => _trackName = trackName;
        public void SetEndTime(DateTime dataTime) => SaveEndTime(dataTime);
        public void SetEndTime(int hours, int minutes = 0, int seconds = 0)
        {
            var date = DateTime.Now.Add(new TimeSpan(hours, minutes, seconds));
            SaveEndTime(date);
        }

        public void SetStartTime(DateTime dataTime) => SaveStartTime(dataTime);
        public void SetStartTime() => SaveStartTime(DateTime.Now);

        void SaveStartTime(DateTime time)
        {
            // The time is saved as the text of ToBinary, which keeps the DateTime Kind, under the
            // name plus _START or _END.
            PlayerPrefs.SetString(_trackName + "_START", time.ToBinary().ToString());
            PlayerPrefs.Save();
        }
        void SaveEndTime(DateTime time)
        {
            PlayerPrefs.SetString(_trackName + "_END", time.ToBinary().ToString());
            PlayerPrefs.Save();
        }

        DateTime GetSavedStartTime()
        {
            string stored = PlayerPrefs.GetString(_trackName + "_START", string.Empty);

            if(!string.IsNullOrEmpty(stored)){
                return DateTime.FromBinary(System.Convert.ToInt64(stored));
            }
            // With nothing saved, both getters return the current time. TimeUntilSaveStart and
            // TimeUntilSaveEnd then come out near zero, and TimeEnded is true.
            return DateTime.Now;
        }
        DateTime GetSavedEndTime()
        {
            string stored = PlayerPrefs.GetString(_trackName + "_END", string.Empty);

            if(!string.IsNullOrEmpty(stored)){
                return DateTime.FromBinary(System.Convert.ToInt64(stored));
            }
            return DateTime.Now;
        }

        
    }
}
