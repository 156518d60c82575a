/*
 * Holds the last saved Report until ClearReport sets it back to null, plus a ReportResponse
 * created up front.
 */
using Template.Bullying;
using Template.Helpers;
using UnityEngine;
using Newtonsoft.Json;

namespace Template.Bullying
{
    public class ReportManager
    {
        public Report report;
        public ReportResponse reportResponse = new ReportResponse();

        public void SaveReport(Report report)
        {
            this.report = report;
        }

        public void ClearReport()
        {
            this.report = null;
        }
    }
}
