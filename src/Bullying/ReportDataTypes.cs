/*
 * Define the JSON shapes for a lesson report that is sent out and for the response that comes
 * back. Report holds completion data, coin and answer counts, timing and per-item results, where
 * each item lists its attempts. RootReport and RootReportResponse wrap each one under a "report"
 * key. ReportResponse repeats Report's fields and adds userId and reportId. Start and finish times
 * in both go through DateTimeConverter, so they share one fixed text format.
 */
using Template.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Template.Bullying
{
    [Serializable]
    public class Report
    {
        public int lessonId;

        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime startDateTime;

        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime finishDateTime;

        public string completeCondition;
        public int coins;
        public int gems;
        public int correct;
        public int wrong;
        public int totalDuration;
        /// <summary>
        /// Stars start at 3 unless a caller or the JSON sets another value.
        /// </summary>
        public int stars = 3;
        public List<ReportItem> items = new List<ReportItem>();

        public Report() { }

        public Report(int lessonId)
        {
            this.lessonId = lessonId;
        }

        /// <summary>
        /// Copies only stars, completeCondition, coins, correct, wrong and totalDuration; lessonId,
        /// gems, the two times and items keep their defaults, with items as a new empty list.
        /// </summary>
        public Report(Report results)
        {
            this.stars = results.stars;
            this.completeCondition = results.completeCondition;
            this.coins = results.coins;
            this.correct = results.correct;
            this.wrong = results.wrong;
            this.totalDuration = results.totalDuration;
        }
    }

    [Serializable]
    public class ReportResponse
    {
        public int userId;
        public int reportId;
        public int lessonId;

        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime startDateTime;

        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime finishDateTime;

        public string completeCondition;
        public int coins;
        public int gems;
        public int correct;
        public int wrong;
        public int totalDuration;
        public int stars = 3;
        public List<ReportItem> items = new List<ReportItem>();
    }

    [Serializable]
    public class RootReport
    {
        public Report report;

        public RootReport() { }
        public RootReport(Report report)
        {
            this.report = report;
        }
    }

    [Serializable]
    public class RootReportResponse
    {
        public ReportResponse report;

        public RootReportResponse() { }
        public RootReportResponse(ReportResponse report)
        {
            this.report = report;
        }
    }

    public class DateTimeConverter : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        public DateTimeConverter()
        {
            // Four-digit year, time to whole seconds and an offset such as +02:00, with no
            // fractional seconds.
            DateTimeFormat = "yyyy-MM-ddTHH:mm:sszzz";
        }
    }

    [Serializable]
    public class ReportItem : ToStringSerializedJson
    {
        public int itemId;
        public string result;
        public int duration;
        /// <summary>
        /// Each Attempt pairs the given answer text with a status string.
        /// </summary>
        public List<Attempt> attempts = new List<Attempt>();

        public ReportItem() { }

        public ReportItem(int itemId)
        {
            this.itemId = itemId;
        }
    }


    [Serializable]
    public class Attempt : ToStringSerializedJson
    {
        public string answer;
        public string status;

        public Attempt() { }

        public Attempt(string answer, string status)
        {
            this.answer = answer;
            this.status = status;
        }
    }
}
