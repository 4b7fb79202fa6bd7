// Stand-in for the Welririx access control: the signed-in user (its name is a setting), which carries the
// database transactions and the provider, and the licence check, which stands for the licence server.
using System;
using Welririx.Core.Data;
using Welririx.Core.ServerApplication;

namespace Welririx.Core.AccessControl
{
    public interface IAccessUser
    {
        string UserName { get; }
        bool HasLicense(string license);
        bool HasAccess(int accessId);
        Result BeginTransaction();
        Result BeginTransaction(string name);
        Result CommitTransaction();
        Result CommitTransaction(string name);
        Result RollBackTransaction();
        Result RollBackTransaction(string name);
        CDBProvider GetProvider();
        CDBProvider UsersDefaultProvider { get; }
    }

    /// <summary>The one signed-in user of this stand-in.</summary>
    public class AccessUser : IAccessUser
    {
        private static AccessUser current;

        public static AccessUser Current
        {
            get { return current ?? (current = new AccessUser(Settings.Get("UserName", "admin"))); }
        }

        public AccessUser(string userName)
        {
            UserName = userName;
        }

        public string UserName { get; private set; }

        /// <summary>
        /// Stands for the licence server: every named licence is refused, always; with no licence named
        /// there is nothing to check.
        /// </summary>
        public bool HasLicense(string license)
        {
            return string.IsNullOrEmpty(license);
        }

        public bool HasAccess(int accessId)
        {
            return true;
        }

        public Result BeginTransaction() { return BeginTransaction(null); }
        public Result BeginTransaction(string name) { return GetProvider().BeginTransaction(); }
        public Result CommitTransaction() { return CommitTransaction(null); }
        public Result CommitTransaction(string name) { return GetProvider().CommitTransaction(); }
        public Result RollBackTransaction() { return RollBackTransaction(null); }
        public Result RollBackTransaction(string name) { return GetProvider().RollBackTransaction(); }

        public CDBProvider GetProvider() { return CDBProvider.Default; }
        public CDBProvider UsersDefaultProvider { get { return CDBProvider.Default; } }
    }
}
