/*
 * Holds the database connection, service client and user id that derived classes share, and gives
 * them one way to run a command and collect its result. Connect2Proxy fills a new DataSet through
 * OracleDataAdapter on the command's own connection. It returns the rows read, or a set with no
 * tables for a statement that reads nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;

namespace WPFExcelReport
{
    /// <summary>
    /// 基础功能类
    /// </summary>
    public class BaseFunction
    {
        /// <summary>
        /// 数据库连接
        /// </summary>
        public OracleConnection OracleDB;
        /// <summary>
        /// 报表服务客户端
        /// </summary>
        public IntexReptServBLClient proxy;
        /// <summary>
        /// User
        /// </summary>
        public string UserID = "        ";

        public BaseFunction()
        {
        }

        /// <summary>
        /// Keys missing from the dictionary leave the field as it was, so UserID keeps its blank
        /// default. A value of the wrong type makes the cast throw.
        /// </summary>
        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            if (DicGlobalPara.ContainsKey("OracleDB"))
            {
                this.OracleDB = (OracleConnection)DicGlobalPara["OracleDB"];
            }
            if (DicGlobalPara.ContainsKey("proxy"))
            {
                this.proxy = (IntexReptServBLClient)DicGlobalPara["proxy"];
            }
            if (DicGlobalPara.ContainsKey("UserID"))
            {
                this.UserID = DicGlobalPara["UserID"].ToString();
            }
        }

        public BaseFunction(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string userID = "        ")
        {
            this.OracleDB = _OracleDB;
            this.proxy = _proxy;
            this.UserID = userID;
        }

        /// <summary>
        /// 执行命令，返回结果集
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand oracmd)
        {
            // A fresh set on every call, so results of earlier commands never mix into this one.
            DataSet _ds = new DataSet();
            new OracleDataAdapter(oracmd).Fill(_ds);
            return _ds;
        }

        /// <summary>
        /// 左取n个字符
        /// </summary>
        public string Left(string s, int n)
        {
            // Left("ABCDEF", 3) gives "ABC"; a string no longer than n comes back unchanged.
            return s.Length > n ? s.Substring(0, n) : s;
        }
    }
}
