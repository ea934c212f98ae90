/*
 * Stores and reads app data in an Access database file named Par.accdb, found in a subfolder under
 * the application base directory, through a single shared OleDb connection. Each method opens that
 * connection, runs one or two commands and closes it again, so calls must not overlap on one
 * instance. User-supplied values go in as positional "?" parameters, while per-user table names
 * are built by TableName. RegID creates a user's own table and adds the user to 名单, and AddTime
 * later appends rows to that same table.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Windows;


namespace DalvaTro
{
    internal class DB
    {
        /// <summary>
        /// One connection shared by every method. Each method opens it and closes it again, so it
        /// is only open while a command runs.
        /// </summary>
        private OleDbConnection oleDb = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "配置文件\\Par.accdb");

        /// <summary>
        /// Builds a per-user table name, which cannot be passed as a parameter. Brackets are
        /// removed so the id cannot end the quoted name early, e.g. "a]b" gives "[ab打卡]" and null
        /// gives "[打卡]".
        /// </summary>
        private static string TableName(string id)
        {
            return "[" + (id ?? "").Replace("[", "").Replace("]", "") + "打卡]";
        }

        public string IntParName(string key)
        {
            string name = "";
            OleDbCommand command = oleDb.CreateCommand();
            command.CommandText = "select 参数名 from 参数表 WHERE 关键字=?";
            // OleDb binds "?" placeholders by the order parameters are added; the "@key" name
            // itself is ignored.
            command.Parameters.AddWithValue("@key", key ?? "");
            oleDb.Open();
            try
            {
                // ExecuteScalar returns null when no row matches, so ToString throws and the catch
                // returns "". A DBNull value gives "" without throwing.
                name = command.ExecuteScalar().ToString();
                oleDb.Close();
            }
            catch (Exception)
            {
                oleDb.Close();
                return "";
            }
            return name;
        }
        public List<string> IntGoods()
        {
            List<string> Name = new List<string>();
            OleDbCommand command = oleDb.CreateCommand();
            oleDb.Open();
            command.CommandText = "select 参数名 from 参数表";
            // Rows come back in whatever order the provider returns them, since the query has no
            // ORDER BY.
            OleDbDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                Name.Add(reader["参数名"].ToString());
            }
            oleDb.Close();
            return Name;
        }
        public bool RegID(string RegID, string RegPassWord, string RegPhoneNum)
        {
            try
            {
                OleDbCommand command = oleDb.CreateCommand();
                oleDb.Open();
                // The user's own table is created before the 名单 row is inserted. If the table
                // already exists, this throws and the catch below reports a duplicate
                // registration.
                command.CommandText = "create table " + TableName(RegID) + " (ID char(15), " +
                    "上班时间 char(50),下班时间 char(50),睡觉时间 char(50))";
                command.ExecuteNonQuery();
                oleDb.Close();
                command.CommandText = "insert into 名单 (姓名,密码,电话) " +
                    "values (?,?,?)";
                command.Parameters.AddWithValue("@name", RegID ?? "");
                // Stored as a salted PBKDF2 hash: 16 bytes of salt then 20 of hash, in Base64.
                byte[] saltAndHash = new byte[36];
                // Picks a fresh random 16-byte salt and runs 10000 iterations. A check of a stored
                // password must split off the first 16 bytes as salt and repeat the same iteration
                // count and 20-byte length.
                using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(RegPassWord ?? "", 16, 10000))
                {
                    kdf.Salt.CopyTo(saltAndHash, 0);
                    kdf.GetBytes(20).CopyTo(saltAndHash, 16);
                }
                command.Parameters.AddWithValue("@password", Convert.ToBase64String(saltAndHash));
                command.Parameters.AddWithValue("@phone", RegPhoneNum ?? "");
                oleDb.Open();
                int quantity = command.ExecuteNonQuery();
                oleDb.Close();
                return quantity > 0 ? true : false;
            }
            catch (Exception error)
            {
                oleDb.Close();
                // Duplicates are detected by the provider's message text, so these two phrases
                // must match the provider's language. Any other error is shown as unknown, and
                // false is returned either way.
                if (error.Message.Contains("已经存在于表") || error.Message.Contains("已存在"))
                {
                    MessageBox.Show("该账户已注册，请勿重复注册");
                }
                else
                {
                    MessageBox.Show("未知异常:\r\n" + error.Message);
                }
                return false;
            }
        }

        public bool AddGoods(string GoodsName, int id)
        {
            string sql = "insert into 参数表 (参数名,ID) values (?,?)";
            OleDbCommand command = new OleDbCommand(sql, oleDb);
            command.Parameters.AddWithValue("@name", GoodsName ?? "");
            // The numeric id is bound as a string value.
            command.Parameters.AddWithValue("@id", id.ToString());
            oleDb.Open();
            int quantity = command.ExecuteNonQuery();
            oleDb.Close();
            return quantity > 0 ? true : false;
        }
        /// <summary>
        /// Adds Time to the user's table unless it is already there. A value already present counts
        /// as success, so calling twice with "08:00" inserts one row and returns true both times.
        /// </summary>
        public bool AddTime(string ID, string Time)
        {
            string sql = "select ID from " + TableName(ID);
            OleDbCommand command = new OleDbCommand(sql, oleDb);
            oleDb.Open();
            try
            {
            OleDbDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // Compares by exact string equality against every existing ID value.
                if (reader["ID"].ToString() == Time)
                {
                    oleDb.Close();
                    return true;
                }
            }
            reader.Close();
            sql = "insert into " + TableName(ID) + " (ID) values (?)";
            command = new OleDbCommand(sql, oleDb);
            command.Parameters.AddWithValue("@time", Time ?? "");
            int quantity = command.ExecuteNonQuery();
            oleDb.Close();
            return quantity > 0 ? true : false;
            }
            finally
            {
                // Runs after either return. Closing an already closed OleDbConnection does not
                // throw, so the second close is harmless.
                oleDb.Close();
            }
        }
        public bool Mark(string name, string id)
        {
            // Renames the parameter whose 关键字 equals id. It returns false when no row matches,
            // because then zero rows are affected.
            string sql = "update 参数表 set 参数名=? where 关键字=?";
            OleDbCommand command = new OleDbCommand(sql, oleDb);
            command.Parameters.AddWithValue("@name", name ?? "");
            command.Parameters.AddWithValue("@id", id ?? "");
            oleDb.Open();
            int quantity = command.ExecuteNonQuery();
            oleDb.Close();
            return quantity > 0 ? true : false;
        }
    }
}
