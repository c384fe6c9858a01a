/*
 * Carries a user profile: names, role, credentials, contact details, tokens, a profile image, a
 * wallet alert amount and audit fields.
 */
using System;

namespace RiskAssessmentApp.Models
{
    public class SendwitchPhotoRequestModel : BaseRequestModel
    {
        /// <summary>
        /// Built from the two name parts with a space between them, and a null part becomes empty.
        /// For example, firstname "A" with a null lastname gives "A ", and two null parts give a
        /// single space.
        /// </summary>
        public string name => firstname +" "+ lastname;
        public string firstname { get; set; }
        public string lastname { get; set; }
        public int roleId { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string email { get; set; }
        public int languageId { get; set; }
        public string profileImage { get; set; }
        public string phoneNumber { get; set; }
        public bool isEmailVerified { get; set; }
        public bool isActive { get; set; }
        public string token { get; set; }
        public string refreshToken { get; set; }
        public FileProfileImage fileProfileImage { get; set; }
        public int id { get; set; }
        public decimal AlertOnWalletAmount { get; set; }

        public DateTime createdAt { get; set; }

        public int createdBy { get; set; }

        public DateTime updatedAt { get; set; }

        public int updatedBy { get; set; }

        public bool isDeleted { get; set; }

        public DateTime deletedAt { get; set; }
    }

    /// <summary>
    /// Holds the profile image as a file name, Base64 content, file extension and blob URL.
    /// </summary>
    public class FileProfileImage
    {
        public string FileName { get; set; }
        public string Base64 { get; set; }
        public string FileExtension { get; set; }
        public string BlobUrl { get; set; }
    }
}
