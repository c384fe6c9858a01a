/*
 * Stores the signed-in user as a SQLite row. It holds identity, credentials, login PIN, access
 * token, login time and a submission count, plus the account, security question, SSO and device
 * fields that the user name check also returns.
 */
using SQLite;
using System;

namespace RiskAssessmentApp.Models
{
    public class UserModel
    {
        /// <summary>
        /// SQLite assigns this ID on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string LoginPin { get; set; }
        public string AccessToken { get; set; }
        public DateTime LoginDateTime { get; set; }
        public int SubmitAssessmnetCount { get; set; }
        /// <summary>
        /// This is for RiskApp spacific response.
        /// </summary>
        public string AccountId { get; set; }
        public string MemInfoQuestion { get; set; }
        public string SSOUser { get; set; }
        public string UserDeviceGuid { get; set; }
        public bool IsMemInfoAnswerValid { get; set; }
    }
}
