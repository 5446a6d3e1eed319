/*
 * Runs SQL text against SQL Server with the stored connection string, opening a new connection for
 * each call, and returns either the filled result table or the affected-row count.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace sysBaseDAL.common
{
    public class sqlHelper
    {
        private string connStr;

        public sqlHelper(string connectionString)
        {
            connStr = connectionString;
        }

        //查询，返回结果表
        public DataTable getTableData(string sql)
        {
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                SqlDataAdapter da = new SqlDataAdapter(sql, conn);
                // Fill opens the closed connection itself and closes it again, so unlike commExec
                // no Open call is needed here.
                da.Fill(dt);
            }
            return dt;
        }

        //执行语句，返回受影响的行数
        public int commExec(string sql)
        {
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
