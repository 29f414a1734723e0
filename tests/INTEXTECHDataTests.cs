/*
 * xUnit tests that run INTEXTECHData's jobs against a database rebuilt from schema.sql through
 * MySqlConnector, then check the stored rows with plain SQL. Each test loads the sample XML with
 * TWILL replaced by its own key, so tests that share the database touch different articles. xUnit
 * builds a new instance for each test, so tech and the status list start fresh every time.
 * ConnectionString and the database are set up once by the static initializer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using MySqlConnector;
using ReflectionStudio.Core.Events;
using WPFExcelReport;
using Xunit;

namespace INTEXTECH.Tests
{
    /// <summary>
    /// Runs each job through INTEXTECHData on a database made anew from src/schema.sql, with the
    /// fabric of example/techdata.xml under a key of each test's own.
    /// </summary>
    public class INTEXTECHDataTests
    {
        static readonly string ConnectionString = FreshDatabase();

        static string FreshDatabase()
        {
            MySqlConnectionStringBuilder csb = new MySqlConnectionStringBuilder(
                Environment.GetEnvironmentVariable("INTEX_DB") ?? "Server=localhost;Database=intex;User ID=intex;Password=intex");
            // No database is named, so the connection works before intex_test exists.
            csb.Database = "";
            using (MySqlConnection con = new MySqlConnection(csb.ConnectionString))
            {
                con.Open();
                // One command drops and recreates intex_test and then runs schema.sql in it, so
                // each run starts from an empty schema; the file is read from the working
                // directory.
                new MySqlCommand("DROP DATABASE IF EXISTS intex_test; CREATE DATABASE intex_test; USE intex_test; " + File.ReadAllText("schema.sql"), con).ExecuteNonQuery();
            }
            csb.Database = "intex_test";
            return csb.ConnectionString;
        }

        static object Sql(string sql)
        {
            using (MySqlConnection con = new MySqlConnection(ConnectionString))
            {
                con.Open();
                // ExecuteScalar gives the first column of the first row; COUNT(*) comes back as a
                // long, hence the 0L and 1L in the assertions.
                return new MySqlCommand(sql, con).ExecuteScalar();
            }
        }

        INTEXTECHData tech = new INTEXTECHData(new OracleConnection(ConnectionString), new IntexReptServBLClient());
        List<string> status = new List<string>();

        void OnStatus(string message, StatusEventType type)
        {
            // Collects every status message so a test can look for the one it expects.
            status.Add(message);
        }

        /// <summary>
        /// Loads the sample fabric by ReSet, its keys renamed from TWILL to the given key.
        /// </summary>
        DataSet Load(string key)
        {
            DataSet setData = new DataSet();
            // Replace works on the whole XML text, so for key SAVE the assertions look for
            // articles such as SAVE-F, SAVE-B and SAVE-O.
            setData.ReadXml(new StringReader(File.ReadAllText("techdata.xml").Replace("TWILL", key)));
            DataTable dispo = setData.Tables["DATADISPO"];
            setData.Tables.Remove(dispo);
            DataSet setDispo = new DataSet();
            setDispo.Tables.Add(dispo);
            tech.ReSet(setData, setDispo);
            // The tests edit the returned set after Load and expect the next Execute to see those
            // edits.
            return setData;
        }

        [Fact]
        public void HasABPOS_AnswersFromABPOS()
        {
            Sql("INSERT INTO ABPOS VALUES ('00', 'AB', '000001', '001', 'ABP-F', '1')");
            Assert.True(tech.HasABPOS("ABP-F", "1"));
            Assert.False(tech.HasABPOS("ABP-F", "2"));
            // A query that fails is logged and reads as no production order.
            OracleConnection broken = new OracleConnection(ConnectionString.Replace("intex_test", "intex_none"));
            // The schema never creates intex_none, so the query fails.
            Assert.False(new INTEXTECHData(broken, null).HasABPOS("ABP-F", "1"));
        }

        [Fact]
        public void Execute_SavesTheFabric()
        {
            // The expected COAT1 below is the value inserted here into VAFARBEN, so Execute is
            // expected to take it from the database.
            Sql("INSERT INTO VAART (VAAMANDANT, VAAART, VAAKOLL) VALUES ('00', 'SAVE-F', 'K1'); INSERT INTO VAFARBEN VALUES ('00', 'SAVE-F', 'K1', 'BLUE', 'COAT1')");
            DataSet setData = Load("SAVE");
            foreach (string table in new[] { "VAART", "VAFARBEN", "WDECK", "VKPOS" })
            {
                setData.Tables.Remove(table);
            }
            Assert.True(tech.Execute());
            Assert.Equal("200 30000 197 200 29", Sql("SELECT CONCAT_WS(' ', WARGRQM, WARSTDGW, WATSDSCH, WAFGRQM, WAFSTDGW) FROM WASTAMM WHERE WAART = 'SAVE-F'"));
            Assert.Equal("SAVE-B B,SAVE-O R", Sql("SELECT GROUP_CONCAT(APZART, ' ', APZSTUFE ORDER BY APZART) FROM APZUORD WHERE APZART LIKE 'SAVE-%'"));
            Assert.Equal("COAT1", Sql("SELECT WAFZUSATZ FROM WAFARBEN WHERE WAFART = 'SAVE-F' AND WAFZUART = 'B'"));

            // A second save replaces the WASTGA and BASTGA rows of the fabric instead of adding to them.
            setData.Tables["WASTGA"].Rows.RemoveAt(1);
            // Save alone replaces only rows with the same WAGPOS, so finding nothing but position
            // 3 shows that the fabric's earlier positions were removed too.
            setData.Tables["WASTGA"].Rows[0]["WAGPOS"] = "3";
            setData.Tables["BASTGA"].Rows.RemoveAt(1);
            setData.Tables["BASTGA"].Rows[0]["BAGPOS"] = "3";
            Assert.True(tech.Execute());
            Assert.Equal("3", Sql("SELECT GROUP_CONCAT(WAGPOS) FROM WASTGA WHERE WAGART = 'SAVE-F'").ToString());
            Assert.Equal("3", Sql("SELECT GROUP_CONCAT(BAGPOS) FROM BASTGA WHERE BAGART = 'SAVE-B'").ToString());

            // A save that stops part-way, here at the missing BSSATZ table, is reported as failed.
            setData.Tables.Remove("BSSATZ");
            Assert.False(tech.Execute());
        }

        [Fact]
        public void Execute_RefusesAndWritesNothing()
        {
            // EventDispatcher is a shared singleton, so the handler comes off again in finally to
            // keep later tests from adding to this list.
            EventDispatcher.Instance.OnStatus += OnStatus;
            try
            {
                Sql("INSERT INTO ABPOS VALUES ('00', 'AB', '000002', '001', 'ORDER-F', '1')");
                Load("ORDER");
                Assert.False(tech.Execute());
                Assert.Contains(status, s => s.Contains("该品种已经创建生产单"));

                // The first WASTAMM row gets a zero WARWBRT after ReSet, and the refusal expects
                // Execute to check it.
                Load("ZERO").Tables["WASTAMM"].Rows[0]["WARWBRT"] = "0";
                Assert.False(tech.Execute());
                Assert.Contains(status, s => s.Contains("坯布幅宽不能为0"));
            }
            finally
            {
                EventDispatcher.Instance.OnStatus -= OnStatus;
            }
            // Neither refused article may have reached WASTAMM.
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM WASTAMM WHERE WAART IN ('ORDER-F', 'ZERO-F')"));
        }

        [Fact]
        public void ExecuteOption_WritesTheCallersVaRows()
        {
            Sql("INSERT INTO VAART (VAAMANDANT, VAAART, VAAKOLL) VALUES ('00', 'VA-F', 'K1'); INSERT INTO VAFARBEN VALUES ('00', 'VA-F', 'K1', 'BLUE', 'COAT1')");
            // WTPASS is optional: without it nothing is saved there and the saves after it go on.
            DataSet setData = Load("VA");
            setData.Tables.Remove("WTPASS");
            Assert.True(tech.Execute(0, true));
            Assert.Equal("VA-F", Sql("SELECT VAADART FROM VAART WHERE VAAART = 'VA-F'"));
            Assert.Equal("COAT2", Sql("SELECT VAFBESCHICH FROM VAFARBEN WHERE VAFART = 'VA-F'"));
            Assert.Equal(1L, Sql("SELECT COUNT(*) FROM WDECK WHERE WDART = 'VA-F'"));
            Assert.Equal(1L, Sql("SELECT COUNT(*) FROM VKPOS"));
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM BASTGA WHERE BAGART = 'VA-B'"));

            setData.Tables.Remove("BSSATZ");
            Assert.False(tech.Execute(0, true));
        }

        [Fact]
        public void Delete_RemovesOnlyTheLoadedFabric()
        {
            // KEEP is saved first and DEL second, so DEL is the fabric loaded when Delete runs.
            Load("KEEP");
            Assert.True(tech.Execute());
            Load("DEL");
            Assert.True(tech.Execute());
            tech.Delete();
            // Each entry names a table and the column holding its article or CAD id, split on the
            // space below.
            string[] tables = { "WASTAMM WAART", "WTSCHUSS WTSCADID", "WAFARBEN WAFART", "WTEINZ WTECADID", "WASTPASS WPART",
                "WTPASS WTPCADID", "WTGEW WTGART", "WASTKE WAKART", "WASTGA WAGART", "BSSATZ BSART", "WTSAER WTSACADID",
                "BHSATZ BHKART", "BSGROE BSGART", "BSFARB BSFART", "BASTGA BAGART" };
            foreach (string table in tables)
            {
                string[] t = table.Split(' ');
                Assert.Equal(0L, Sql("SELECT COUNT(*) FROM " + t[0] + " WHERE " + t[1] + " LIKE 'DEL-%'"));
                // KEEP rows must still be present in every table.
                Assert.NotEqual(0L, Sql("SELECT COUNT(*) FROM " + t[0] + " WHERE " + t[1] + " LIKE 'KEEP-%'"));
            }
        }
    }
}
