using System.Collections.Generic;
using System.Threading.Tasks;
using RiskAssessmentApp.Models;
using SQLite;

namespace RiskAssessmentApp.DataAccess
{
    /// <summary>
    /// The app's local SQLite store. Every call runs off the UI thread and needs nothing from it,
    /// so GetUsersAsync().Result may be read on the UI thread.
    /// </summary>
    public class RiskAssessmentDatabaseAccess
    {
        readonly SQLiteAsyncConnection database;

        public RiskAssessmentDatabaseAccess(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            database.CreateTablesAsync<UserModel, RiskAppSettingsModel, RiskAssessmentModel, HazardMainModel, TemplateManagerModel>().Wait();
        }

        public Task<List<UserModel>> GetUsersAsync()
        {
            return database.Table<UserModel>().ToListAsync();
        }

        /// <summary>
        /// A new user (ID 0) is inserted, a stored one updated.
        /// </summary>
        public Task<int> SaveUserAsync(UserModel user)
        {
            return user.ID == 0 ? database.InsertAsync(user) : database.UpdateAsync(user);
        }

        public Task<int> DeleteUserAsync()
        {
            return database.DeleteAllAsync<UserModel>();
        }

        /// <summary>
        /// Wipes every table; the connection stays open for the next login.
        /// </summary>
        public Task DropDataBase()
        {
            return database.RunInTransactionAsync(connection =>
            {
                connection.DeleteAll<UserModel>();
                connection.DeleteAll<RiskAppSettingsModel>();
                connection.DeleteAll<RiskAssessmentModel>();
                connection.DeleteAll<HazardMainModel>();
                connection.DeleteAll<TemplateManagerModel>();
            });
        }

        /// <returns>The stored settings, or null when none were synced yet.</returns>
        public Task<RiskAppSettingsModel> GetAppSettingsAsync()
        {
            return database.Table<RiskAppSettingsModel>().FirstOrDefaultAsync();
        }

        /// <summary>
        /// The given settings replace the stored ones.
        /// </summary>
        public Task SaveAppSettingsAsync(RiskAppSettingsModel settings)
        {
            return database.RunInTransactionAsync(connection =>
            {
                connection.DeleteAll<RiskAppSettingsModel>();
                connection.Insert(settings);
            });
        }

        public Task<List<RiskAssessmentModel>> GetRiskAssessment()
        {
            return database.Table<RiskAssessmentModel>().ToListAsync();
        }

        public Task<int> SaveRiskAssessment(RiskAssessmentModel assessment)
        {
            return database.InsertAsync(assessment);
        }

        public Task<int> UpdateRiskAssessment(RiskAssessmentModel assessment)
        {
            return database.UpdateAsync(assessment);
        }

        public Task<int> DeleteRiskAssessment(RiskAssessmentModel assessment)
        {
            return database.DeleteAsync(assessment);
        }

        public Task<List<HazardMainModel>> GetHazardListing()
        {
            return database.Table<HazardMainModel>().ToListAsync();
        }

        /// <summary>
        /// Inserts the activity; SQLite's new ActivityId is written back into it.
        /// </summary>
        public Task<int> SaveHazardListing(HazardMainModel activity)
        {
            return database.InsertAsync(activity);
        }

        public Task<int> UpdateHazardListing(HazardMainModel activity)
        {
            return database.UpdateAsync(activity);
        }

        public Task<int> DeleteHazardListing(HazardMainModel activity)
        {
            return database.DeleteAsync(activity);
        }

        public Task<List<TemplateManagerModel>> GetTemplates()
        {
            return database.Table<TemplateManagerModel>().ToListAsync();
        }

        /// <summary>
        /// A template downloaded again replaces the stored row with the same TemplateReference.
        /// </summary>
        public Task<int> SaveTemplate(TemplateManagerModel template)
        {
            return database.InsertOrReplaceAsync(template);
        }

        public Task<int> DeleteTemplate(TemplateManagerModel template)
        {
            return database.DeleteAsync(template);
        }
    }
}
