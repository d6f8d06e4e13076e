/*
 * Derives branch-specific folder paths, the connection string, language and branch identifiers
 * from static state in ConnectionManager and the two static path fields. Each path is rebuilt on
 * every read, so it reflects whatever those fields hold at that moment.
 */
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Globalization;

namespace DAL.Workflow.ApplicationContext
{
    public class AppConfiguration
    {
        /// <summary>
        /// Must be set before any folder property is read; DcRootFolder appends "_DC" straight onto
        /// it with no separator, so "D:/Site" gives "D:/Site_DC".
        /// </summary>
        public static string ErpPhysicalPath;
        public static string ErpPublishURL;
        /// <summary>
        /// Reads ConnectionManager.Branch, which SetPayrollConnectionString assigns, so
        /// BranchFolder and every path built on it need that call to have run first.
        /// </summary>
        public static string DCenterFolderName { get { return ConnectionManager.Branch.DCenterFolderName; } }
        public string sqlConnectionString { get; set; }
        /// <summary>
        /// Copies the branch connection string current at construction; a later change to
        /// ConnectionManager.BranchConnectionString does not reach an existing instance.
        /// </summary>
        public AppConfiguration()
        {
            sqlConnectionString = ConnectionManager.BranchConnectionString;
        }
        public static Boolean IsHijri
        {
            get
            {
                return false;
            }
        }
        public static string DcRootFolder
        {
            get
            {
                return ErpPhysicalPath + "_DC";
            }
        }

        public static string BranchFolder
        {
            get
            {
                return DcRootFolder + "/" + DCenterFolderName;
            }
        }
        /// <summary>
        /// Path of Logo file
        /// </summary>
        public static string BranchLogo
        {
            get
            {
                // With branch folder "D:/Site_DC/B1" and dbName "Db" this yields
                // "D:/Site_DC/B1/Db_logo.png".
                return BranchFolder + "/" + ConnectionManager.dbName + "_logo.png";
            }
        }
        public static string BranchWorkFlowFolder
        {
            get
            {
                return BranchFolder + "/" + WorkFlowFolder + "/";
            }
        }
        public static string WorkFlowFolder { get { return "WorkFlow"; } }
        public static string TempArchiveFolder { get { return BranchFolder + "/TempArchive/"; } }
        public static Languages CurrentLanguage
        {
            get
            {
                // Exact match after lower-casing: "ar-EG" gives Arabic, while "ar-SA" or any other
                // culture gives English.
                return CultureInfo.CurrentCulture.Name.ToLower() == "ar-eg" ? Languages.Arabic : Languages.English;
            }
        }
        public static string EmailFilesFolder
        {
            get { return BranchFolder + "/EmailFiles/"; }
        }

        public static string CountryCode
        {
            get { return ConnectionManager.ContryCode; }
        }

        public static int BranchId
        {
            get { return ConnectionManager.BranchId; }
        }
    }
}
