/*
 * Course record for one employee: a name, difficulty, type, a materials array, int progress,
 * double score, and start and end dates.
 */
using System;

namespace IxroMex.ELRANIX
{
    public class Course
    {
        public string name { get; set; }
        public string difficulty { get; set; }
        public string empName { get; set; }
        public string[] materials { get; set; }
        public int progress { get; set; }
        public double score { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Unlike the string dates in other models, these are DateTime, so an unset value is
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public string enrollmentPeriod { get; set; }

        public Course() { }

        public Course(string courseName, string courseDifficulty, string employeeName, string[] courseMaterials,
            int employeeProgress, double employeeScore, string courseType)
        {
        }
    }
}
