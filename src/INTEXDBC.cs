/*
 * Writes, updates, reads and removes rows of the technical-data tables. Each SQL statement is
 * built from a table name and a list of key columns, and every value is bound as a named parameter
 * named after its column. Save replaces rows by first deleting those whose key columns match the
 * given row and then inserting the whole row. Update only changes matching rows, and Query returns
 * matching rows in a table renamed after the table queried. The public wrappers fix the table and
 * key columns, and each command runs at once through Connect2Proxy on the inherited connection.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using System.Linq;
using WPFExcelReport;

namespace INTEX.DataBase
{
    /// <summary>
    /// 连接器：保存、删除、查询技术数据
    /// </summary>
    public class INTEXDBC : BaseFunction
    {
        /// <summary>
        /// The user id stays at BaseFunction's blank default.
        /// </summary>
        public INTEXDBC(OracleConnection _OracleDB, IntexReptServBLClient _proxy)
            : base(_OracleDB, _proxy)
        {
        }

        #region 通用
        /// <summary>
        /// 按键值生成WHERE条件，值作为参数
        /// </summary>
        string Where(OracleCommand oracmd, string[] keys, object[] values)
        {
            // Binds keys[i] to values[i] by position, so both arrays must be in the same order; a
            // values array shorter than keys throws IndexOutOfRangeException.
            for (int i = 0; i < keys.Length; i++)
            {
                oracmd.Parameters.AddWithValue(keys[i], values[i]);
            }
            // For keys WAMANDANT and WAART this gives ' WHERE WAMANDANT = :WAMANDANT AND WAART =
            // :WAART'. A key whose value is DBNull matches no row, because in SQL a comparison
            // with NULL is never true.
            return " WHERE " + string.Join(" AND ", keys.Select(k => k + " = :" + k));
        }

        object[] Values(DataRow row, string[] keys)
        {
            // Reads each key column from the row; a column that the row's table lacks makes the
            // DataRow indexer throw.
            return keys.Select(k => row[k]).ToArray();
        }

        string[] Columns(DataRow row)
        {
            // Every column of the row's table in table order; Save and Update write all of them.
            return row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
        }

        /// <summary>
        /// 新命令，整行的值作为参数
        /// </summary>
        OracleCommand RowCommand(DataRow row)
        {
            OracleCommand oracmd = this.OracleDB.CreateCommand();
            foreach (string c in Columns(row))
            {
                // Each parameter is named after its column, matching the ':column' placeholders
                // that Save and Update put into the text.
                oracmd.Parameters.AddWithValue(c, row[c]);
            }
            return oracmd;
        }

        /// <summary>
        /// 删除键值相同的所有记录
        /// </summary>
        void Delete(string table, string[] keys, params object[] values)
        {
            OracleCommand oracmd = this.OracleDB.CreateCommand();
            // The WHERE clause is built on this same command, so the key parameters are bound to
            // it before it runs.
            oracmd.CommandText = "DELETE FROM " + table + Where(oracmd, keys, values);
            Connect2Proxy(oracmd);
        }

        /// <summary>
        /// 保存整行，替换键值相同的记录；空行不保存
        /// </summary>
        void Save(string table, DataRow row, params string[] keys)
        {
            // A null row neither deletes nor inserts anything.
            if (row == null)
            {
                return;
            }
            // Deleting first turns the insert into a replace, so saving the same key twice leaves
            // one row. If a key value is DBNull, the delete matches nothing and the insert adds
            // another row. The delete and insert run as separate commands, so an insert that fails
            // leaves the matching rows already deleted.
            Delete(table, keys, Values(row, keys));
            string[] columns = Columns(row);
            OracleCommand oracmd = RowCommand(row);
            // For a table with columns A and B this gives 'INSERT INTO T (A, B) VALUES (:A, :B)'.
            oracmd.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (:" + string.Join(", :", columns) + ")";
            Connect2Proxy(oracmd);
        }

        /// <summary>
        /// 更新键值相同的记录，不插入
        /// </summary>
        void Update(string table, DataRow row, params string[] keys)
        {
            string[] columns = Columns(row);
            OracleCommand oracmd = RowCommand(row);
            // Every column, keys included, is set from the row, so key columns are rewritten with
            // their own values. Where binds the key parameters again under the same names and with
            // the same row values that RowCommand already bound. A key that matches no row updates
            // nothing and inserts nothing.
            oracmd.CommandText = "UPDATE " + table + " SET " + string.Join(", ", columns.Select(c => c + " = :" + c)) + Where(oracmd, keys, Values(row, keys));
            Connect2Proxy(oracmd);
        }

        /// <summary>
        /// 查询键值相同的记录，结果表名为表名
        /// </summary>
        DataSet Query(string table, DataRow row, params string[] keys)
        {
            OracleCommand oracmd = this.OracleDB.CreateCommand();
            oracmd.CommandText = "SELECT * FROM " + table + Where(oracmd, keys, Values(row, keys));
            DataSet _ds = Connect2Proxy(oracmd);
            // Renamed so that callers can find the result under the table's own name.
            _ds.Tables[0].TableName = table;
            return _ds;
        }
        #endregion

        #region 保存
        /// <summary>
        /// Each Save wrapper fixes the table and the key columns of its Save; a null dwData saves
        /// nothing.
        /// </summary>
        public void SaveWASTAMM(DataRow dwData, DataRow dwFlow)
        {
            Save("WASTAMM", dwData, "WAMANDANT", "WAART", "WAVAR");
        }
        public void SaveAPZUORD(DataRow dwData, DataRow dwFlow)
        {
            Save("APZUORD", dwData, "APZART", "APZVAR", "APZSTUFE", "APZPOS");
        }
        public void SaveSDDAT(DataRow dwData)
        {
            Save("SDDAT", dwData, "SDSA", "SDKEY");
        }
        public void SaveWTEINZ(DataRow dwData, string version)
        {
            Save("WTEINZ", dwData, "WTEMANDANT", "WTECADID", "WTEPOS");
        }
        public void SaveWTGEW(DataRow dwData, string version)
        {
            Save("WTGEW", dwData, "WTGMANDANT", "WTGART", "WTGVAR");
        }
        public void SaveWASTPASS(DataRow dwData, string version)
        {
            Save("WASTPASS", dwData, "WPMANDANT", "WPART", "WPVAR");
        }
        public void SaveWTSCHUSS(DataRow dwData, string version)
        {
            Save("WTSCHUSS", dwData, "WTSMANDANT", "WTSCADID", "WTSPOS");
        }
        /// <summary>
        /// The key has no position column, so a save replaces every row with the same WTPMANDANT
        /// and WTPCADID.
        /// </summary>
        public void SaveWTPASS(DataRow dwData, string version)
        {
            Save("WTPASS", dwData, "WTPMANDANT", "WTPCADID");
        }
        public void SaveWTSAER(DataRow dwData, string version)
        {
            Save("WTSAER", dwData, "WTSAMANDANT", "WTSACADID", "WTSAPOS");
        }
        public void SaveWAFARBEN(DataRow dwData, string version)
        {
            // WAFZUART is part of the key, so rows of one colour that differ only in WAFZUART are
            // replaced separately.
            Save("WAFARBEN", dwData, "WAFMANDANT", "WAFART", "WAFVAR", "WAFFARBE", "WAFZUART");
        }
        public void SaveWASTKE(DataRow dwData, DataRow dwFlow)
        {
            Save("WASTKE", dwData, "WAKMANDANT", "WAKART", "WAKVAR", "WAKFARBE", "WAKPOS");
        }
        public void SaveWASTGA(DataRow dwData, DataRow dwFlow)
        {
            Save("WASTGA", dwData, "WAGMANDANT", "WAGART", "WAGVAR", "WAGFARBE", "WAGPOS");
        }
        public void SaveBSSATZ(DataRow dwData, DataRow dwFlow)
        {
            Save("BSSATZ", dwData, "BSMANDANT", "BSART", "BSPOS");
        }
        public void SaveBHSATZ(DataRow dwData, DataRow dwFlow)
        {
            Save("BHSATZ", dwData, "BHKMANDANT", "BHKART", "BHKVAR", "BHKPOS");
        }
        public void SaveBSFARB(DataRow dwData, DataRow dwFlow)
        {
            Save("BSFARB", dwData, "BSFMANDANT", "BSFART", "BSFVAR", "BSFFARBE", "BSFPOS");
        }
        public void SaveBSGROE(DataRow dwData, DataRow dwFlow)
        {
            Save("BSGROE", dwData, "BSGMANDANT", "BSGART", "BSGPOS");
        }
        public void SaveBASTGA(DataRow dwData, DataRow dwFlow)
        {
            Save("BASTGA", dwData, "BAGMANDANT", "BAGART", "BAGVAR", "BAGFARBE", "BAGPOS");
        }
        public void SaveBASTGAD(DataRow dwData, DataRow dwFlow)
        {
            Save("BASTGAD", dwData, "BADMANDANT", "BADART", "BADVAR", "BADFARBE", "BADPOS");
        }
        public void SaveGSCOLOR(DataRow dwData, string version)
        {
            Save("GSCOLOR", dwData, "GSCMANDANT", "GSCART", "GSCVAR", "GSCFARBE");
        }
        public void SaveWDECK(DataRow dwData, string version)
        {
            Save("WDECK", dwData, "WDMANDANT", "WDART", "WDFARBE");
        }
        public void SaveVKPOS(DataRow dwData, string version, int option)
        {
            Save("VKPOS", dwData, "VKPMANDANT", "VKPAUFKRS", "VKPAUFLFD", "VKPAUFPOS");
        }
        #endregion

        #region 更新
        /// <summary>
        /// Update wrappers change only existing rows, matched on VAAMANDANT and VAAART here.
        /// </summary>
        public void UpdateVAART(DataRow dwData, string version)
        {
            Update("VAART", dwData, "VAAMANDANT", "VAAART");
        }
        public void UpdateVAFARBEN(DataRow dwData, string version, int option)
        {
            Update("VAFARBEN", dwData, "VAFMANDANT", "VAFART", "VAFKOLL", "VAFFARBE");
        }
        /// <summary>
        /// Unlike SaveWDECK, this never inserts a row when none matches.
        /// </summary>
        public void UpdateWDECK(DataRow dwData, string version)
        {
            Update("WDECK", dwData, "WDMANDANT", "WDART", "WDFARBE");
        }
        #endregion

        #region 查询
        public DataSet QueryVAART(DataRow dwData, int option)
        {
            // Query wrappers read the key values from dwData, so its table must have these key
            // columns, as the SETINTEXDB tables do.
            return Query("VAART", dwData, "VAAMANDANT", "VAAART");
        }
        public DataSet QueryVAFARBEN(DataRow dwData, int option)
        {
            return Query("VAFARBEN", dwData, "VAFMANDANT", "VAFART", "VAFKOLL", "VAFFARBE");
        }
        public DataSet QueryWDECK(DataRow dwData, int option)
        {
            return Query("WDECK", dwData, "WDMANDANT", "WDART", "WDFARBE");
        }
        /// <summary>
        /// WAGPOS is left out of the key, so every position of the colour is returned.
        /// </summary>
        public DataSet QueryWASTGA(DataRow dwData, int option)
        {
            return Query("WASTGA", dwData, "WAGMANDANT", "WAGART", "WAGVAR", "WAGFARBE");
        }
        public DataSet QueryBASTGA(DataRow dwData, int option)
        {
            return Query("BASTGA", dwData, "BAGMANDANT", "BAGART", "BAGVAR", "BAGFARBE");
        }
        #endregion

        #region 删除
        /// <summary>
        /// Delete wrappers take the key values directly, in the same order as the column names.
        /// </summary>
        public void DeleteWASTAMM(string mandant, string art, string var)
        {
            Delete("WASTAMM", new[] { "WAMANDANT", "WAART", "WAVAR" }, mandant, art, var);
        }
        /// <summary>
        /// With WTSPOS left out of the key, this removes every position of the CAD id, while
        /// SaveWTSCHUSS replaces one position at a time.
        /// </summary>
        public void DeleteWTSCHUSS(string mandant, string cadid)
        {
            Delete("WTSCHUSS", new[] { "WTSMANDANT", "WTSCADID" }, mandant, cadid);
        }
        public void DeleteWAFARBEN(string mandant, string art, string var, string color)
        {
            Delete("WAFARBEN", new[] { "WAFMANDANT", "WAFART", "WAFVAR", "WAFFARBE" }, mandant, art, var, color);
        }
        public void DeleteWTEINZ(string mandant, string cadid)
        {
            Delete("WTEINZ", new[] { "WTEMANDANT", "WTECADID" }, mandant, cadid);
        }
        public void DeleteWASTPASS(string mandant, string art, string var)
        {
            Delete("WASTPASS", new[] { "WPMANDANT", "WPART", "WPVAR" }, mandant, art, var);
        }
        public void DeleteWTPASS(string mandant, string cadid)
        {
            Delete("WTPASS", new[] { "WTPMANDANT", "WTPCADID" }, mandant, cadid);
        }
        public void DeleteWTGEW(string mandant, string art, string var)
        {
            Delete("WTGEW", new[] { "WTGMANDANT", "WTGART", "WTGVAR" }, mandant, art, var);
        }
        public void DeleteWASTKE(string mandant, string art, string var, string color)
        {
            Delete("WASTKE", new[] { "WAKMANDANT", "WAKART", "WAKVAR", "WAKFARBE" }, mandant, art, var, color);
        }
        public void DeleteWASTGA(string mandant, string art, string var, string color)
        {
            Delete("WASTGA", new[] { "WAGMANDANT", "WAGART", "WAGVAR", "WAGFARBE" }, mandant, art, var, color);
        }
        /// <summary>
        /// Removes every BSSATZ row of the article whatever its BSPOS.
        /// </summary>
        public void DeleteBSSATZ(string mandant, string art)
        {
            Delete("BSSATZ", new[] { "BSMANDANT", "BSART" }, mandant, art);
        }
        public void DeleteWTSAER(string mandant, string cadid)
        {
            Delete("WTSAER", new[] { "WTSAMANDANT", "WTSACADID" }, mandant, cadid);
        }
        public void DeleteBHSATZ(string mandant, string art, string var)
        {
            Delete("BHSATZ", new[] { "BHKMANDANT", "BHKART", "BHKVAR" }, mandant, art, var);
        }
        public void DeleteBSGROE(string mandant, string art)
        {
            Delete("BSGROE", new[] { "BSGMANDANT", "BSGART" }, mandant, art);
        }
        public void DeleteBSFARB(string mandant, string art, string var, string color)
        {
            Delete("BSFARB", new[] { "BSFMANDANT", "BSFART", "BSFVAR", "BSFFARBE" }, mandant, art, var, color);
        }
        public void DeleteBASTGA(string mandant, string art, string var, string color)
        {
            Delete("BASTGA", new[] { "BAGMANDANT", "BAGART", "BAGVAR", "BAGFARBE" }, mandant, art, var, color);
        }
        public void DeleteBASTGAD(string mandant, string art, string var, string color)
        {
            Delete("BASTGAD", new[] { "BADMANDANT", "BADART", "BADVAR", "BADFARBE" }, mandant, art, var, color);
        }
        #endregion
    }
}
