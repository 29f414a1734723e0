/*
 * A DataSet built with three tables, VAART, VAFARBEN and WDECK, each holding only string key
 * columns and also exposed as fields for direct filling. The column names are the keys that
 * INTEXDBC's QueryVAART, QueryVAFARBEN and QueryWDECK read from a row, so rows of these tables can
 * be passed to them.
 */
using System;
using System.Data;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// 数据集：物料、面料常规染色、开机数据
    /// </summary>
    public class SETINTEXDB : DataSet
    {
        public DataTable VAART = new DataTable("VAART");
        public DataTable VAFARBEN = new DataTable("VAFARBEN");
        public DataTable WDECK = new DataTable("WDECK");

        public SETINTEXDB()
        {
            VAART.Columns.Add("VAAMANDANT");
            VAART.Columns.Add("VAAART");
            VAFARBEN.Columns.Add("VAFMANDANT");
            VAFARBEN.Columns.Add("VAFART");
            VAFARBEN.Columns.Add("VAFKOLL");
            VAFARBEN.Columns.Add("VAFFARBE");
            WDECK.Columns.Add("WDMANDANT");
            WDECK.Columns.Add("WDART");
            WDECK.Columns.Add("WDFARBE");
            this.Tables.Add(VAART);
            this.Tables.Add(VAFARBEN);
            this.Tables.Add(WDECK);
        }
    }
}
