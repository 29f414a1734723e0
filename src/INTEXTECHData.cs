/*
 * Validates a fabric's technical data held in SetData and writes it, table by table, through an
 * INTEXDBC connector, or deletes the records keyed by the current identifiers. ReSet must run
 * first. It installs the caller's data and dispatch DataSets and copies the key fields from the
 * first INTEXMAP row. Delete and the delete-before-save steps in Execute use those key fields.
 * Both Execute overloads take the first rows of WASTAMM, WTGEW and WASTPASS, validate them,
 * recompute WASTAMM's derived weights in place, look up VAART, VAFARBEN and WDECK rows, and then
 * save each table in a fixed order, passing the first DATADISPO row as the flow row. Progress goes
 * out as EventDispatcher status events, and exceptions inside the try blocks are logged through
 * Tracer and turned into a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OracleClient;
using INTEX.DataBase;
using INTEX.DataBase.Tools;
using WPFExcelReport;
using ReflectionStudio.Core.Events;

namespace INTEXTECH
{
    /// <summary>
    /// 技术参数类
    /// </summary>
    public class INTEXTECHData : BaseFunction
    {
        /// <summary>
        /// 连接器
        /// </summary>
        public INTEXDBC INTEXDBC;

        /// <summary>
        /// Serves only as a schema source. NewRow on its VAART, VAFARBEN and WDECK tables gives
        /// empty rows, which Execute fills with key values and passes to the matching INTEXDBC
        /// query.
        /// </summary>
        SETINTEXDB SETINTEXDB = new SETINTEXDB();
        /// <summary>
        /// 业务资料集
        /// </summary>
        public DataSet SetData = new DataSet();
        /// <summary>
        /// 调度集
        /// </summary>
        public DataSet SetDispo = new DataSet();

        #region 变量定义
        /// <summary>
        /// 公司编码
        /// </summary>
        public string ITXMANDANT = "00";
        /// <summary>
        /// User
        /// </summary>
        public string ITXUSER = "INTEXMAP";
        /// <summary>
        /// 日期20120723 ------计算需要
        /// </summary>
        public string ITXDATE = "20120723";
        /// <summary>
        ///精坯布将ITXFART,ITXFVAR,ITXFCOLOR,ITXFFINISH +  ITXMANDANT WHERE条件不变化----宽度，面密度不相同-----坯布时；这四个字段--这四个字段在条件内不变化的--
        /// </summary>
        public string ITXFART = "                    ";
        /// <summary>
        /// 成品对应的ART
        /// </summary>
        public string ITXGART = "                    ";
        /// <summary>
        /// 精坯布的ART
        /// </summary>
        public string ITXBART = "                    ";
        /// <summary>
        /// 成品的VAR
        /// </summary>
        public string ITXFVAR = "  ";
        /// <summary>
        /// 成品对应的VAR
        /// </summary>
        public string ITXGVAR = "  ";     
        /// <summary>
        /// 精坯布的VAR
        /// </summary>
        public string ITXBVAR = "1 ";
        /// <summary>
        /// 成品的颜色
        /// </summary>
        public string ITXFCOLOR = "          ";
        /// <summary>
        /// 成品对应的颜色
        /// </summary>
        public string ITXGCOLOR = "          ";
        /// <summary>
        /// 精坯对应的颜色
        /// </summary>
        public string ITXBCOLOR = "          ";
        /// <summary>
        /// 成品的附加处理
        /// </summary>
        public string ITXFFINISH = "          ";
        /// <summary>
        /// 花型ID
        /// </summary>
        public string ITXCADID = "1";

        /// <summary>
        /// 线4的字符文本
        /// </summary>
        public string CADCHAR = " ";
        /// <summary>
        /// 花型显示的字符文本
        /// </summary>
        public string ITXCHAR = " ";
        #endregion
        #region 构造函数
        /// <summary>
        /// Leaves INTEXDBC null. A Delete call made before any Execute therefore throws inside its
        /// try block, the exception is logged, and nothing is deleted.
        /// </summary>
        public INTEXTECHData()
        {

        }

        /// <summary>
        /// Hands the global parameter dictionary to the base class and, like the parameterless
        /// constructor, creates no INTEXDBC.
        /// </summary>
        public INTEXTECHData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {

        }
        /// <summary>
        /// The user id defaults to eight spaces. The base class receives the connection, the
        /// service proxy and the id.
        /// </summary>
        public INTEXTECHData(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string userID = "        ")
            : base(_OracleDB, _proxy, userID)
        {
            // Gives Delete a connector from construction on. Execute still replaces it with a new
            // instance built from OracleDB and proxy on every run.
            this.INTEXDBC = new INTEXDBC(_OracleDB, _proxy);
        }
        #endregion

        /// <summary>
        /// Returns the DATADISPO row whose STAGE equals ftype and whose MATCHID equals MATCHID, or
        /// null when none matches. Both tests compare ToString() text exactly, so a DBNull MATCHID
        /// (which gives an empty string) matches only the default argument.
        /// </summary>
        private DataRow GetProcessFlow(string ftype, string MATCHID="")
        {
            DataRow Flow = null;
            // The table indexer returns null for an absent DATADISPO table, so enumerating it
            // throws; there is no try block here to catch that.
            var FlowResult = from fl in this.SetDispo.Tables["DATADISPO"].AsEnumerable()
                             where fl["STAGE"].ToString() == ftype && fl["MATCHID"].ToString() == MATCHID
                             select fl;
            // Walking every match and overwriting Flow leaves the last match in table order, not
            // the first.
            foreach (var p in FlowResult)
            {
                Flow = p;
            }
            return Flow;
        }

        /// <summary>
        /// 是否已经创建生产单
        /// </summary>
        /// <param name="WAART"></param>
        /// <param name="WAVAR"></param>
        /// <returns></returns>
        public bool HasABPOS(string WAART, string WAVAR)
        {
            // Stays false unless the query returns at least one row. A failed query is logged and
            // also yields false, so the caller sees the same answer for an error as for an article
            // with no order.
            bool bReturn = false;
            DataSet _ds = new DataSet();
            DataTable dt = null;
            try
            {
                // Needs the base class connection. If the connection is missing, the exception
                // lands in the catch and the method reports false.
                OracleCommand oracmd = this.OracleDB.CreateCommand();
                // Single quotes in the article and variant are doubled so each value stays inside
                // its SQL literal, and a null becomes an empty string. ROWNUM<2 limits the result
                // to one row, which is enough for a yes or no answer.
                oracmd.CommandText = "SELECT DISTINCT ABPAUFKRS ,ABPAUFLFD FROM ABPOS WHERE ABPART = '" + (WAART ?? "").Replace("'", "''") + "' AND ABPVAR='" + (WAVAR ?? "").Replace("'", "''") + "' AND ROWNUM<2 ORDER BY 1,2";
                // The command goes through the base class's proxy call, which returns a DataSet. A
                // result with no tables counts as no order.
                _ds = base.Connect2Proxy(oracmd);
                if (_ds.Tables.Count > 0)
                {
                    dt = _ds.Tables[0];
                    dt.TableName = "ABPOS";
                    if (dt.Rows.Count > 0)
                    {
                        bReturn = true;
                    }
                }
            }
            catch(Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return bReturn;
        }

        /// <summary>
        /// 检查数据
        /// </summary>
        /// <param name="dwInput"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        bool ValidateWASTAMM(DataRow dwInput, ref string msg)
        {
            // Returns false at the first failed check and sets msg to that check's text. The
            // checks run in the order written, so only the first problem is reported and later
            // fields are not examined.
            bool bReturn = false;
            try
            {
                string WAART=dwInput["WAART"].ToString();
                string WAVAR=dwInput["WAVAR"].ToString();
                // Runs before every other check. Once any ABPOS row exists for this article and
                // variant, the data is refused and nothing is recomputed. Each validation costs
                // one database round trip.
                if(HasABPOS(WAART,WAVAR))
                {
                    msg = "该品种已经创建生产单，不允许更改技术数据";
                    return bReturn;
                }

                // Each blank check compares the trimmed text, so whitespace-only values are
                // rejected too. A DBNull value also becomes an empty string here and is rejected.
                if (dwInput["WAMANDANT"].ToString().Trim() == "")
                {
                    msg = "MANDANT 为空";
                    return bReturn;
                }
                if (dwInput["WAART"].ToString().Trim() == "")
                {
                    msg = "WAART 为空";
                    return bReturn;
                }
                if (dwInput["WADART"].ToString().Trim() == "")
                {
                    msg = "计划物料不能为空";
                    return bReturn;
                }
                if (dwInput["WABEZ"].ToString().Trim() == "")
                {
                    msg = "描述不能为空";
                    return bReturn;
                }
                // Numeric fields are checked by comparing their trimmed text with "0". A blank or
                // non-numeric value passes this check, but it reaches Convert.ToInt64 below if the
                // field is converted there, lands in the catch, and the method returns false.
                if (dwInput["WARWBRT"].ToString().Trim() == "0")
                {
                    msg = "坯布幅宽不能为0";
                    return bReturn;
                }
                if (dwInput["WAFBRTL"].ToString().Trim() == "0")
                {
                    msg = "成品幅宽不能为0";
                    return bReturn;
                }
                if (dwInput["WARFDDIK"].ToString().Trim() == "0")
                {
                    msg = "坯布经密>0";
                    return bReturn;
                }
                if (dwInput["WARFDDIS"].ToString().Trim() == "0")
                {
                    msg = "坯布纬密>0";
                    return bReturn;
                }
                if (dwInput["WAFFDDIK"].ToString().Trim() == "0")
                {
                    msg = "成品经密>0";
                    return bReturn;
                }
                if (dwInput["WAFFDDIS"].ToString().Trim() == "0")
                {
                    msg = "成品纬密>0";
                    return bReturn;
                }
                if (dwInput["WABIND"].ToString().Trim() == "")
                {
                    msg = "请输入插筘法";
                    return bReturn;
                }
                if (dwInput["WAEINZNR"].ToString().Trim() == "0")
                {
                    msg = "请输入花型";
                    return bReturn;
                }
                if (dwInput["WALAEAEND"].ToString().Trim() == "0")
                {
                    msg = "整理缩率必须输入";
                    return bReturn;
                }
                // A zero here is replaced with 7800 and msg gets a warning, but validation goes
                // on. The recomputation further down overwrites the field again, and msg keeps the
                // warning text even though the method returns true.
                if (dwInput["WATSDSCH"].ToString().Trim() == "0")
                {
                    dwInput["WATSDSCH"] = 7800;
                    msg = "每卷千纬数要仔细计算";
                }

                //重新计算面密度
                Int64 WARGRLFD = Convert.ToInt64(dwInput["WARGRLFD"].ToString());
                // Convert.ToInt64 throws on empty, decimal or non-numeric text. The catch logs the
                // exception, and the method returns false with msg left as it was, which may still
                // hold the warning set above.
                Int64 WARWBRT = Convert.ToInt64(dwInput["WARWBRT"].ToString()); 
                string WARGRQM = dwInput["WARGRQM"].ToString();
                // With WARGRLFD 300 and WARWBRT 1500: 300 / (0.001 × 1500) = 300 / 1.5 = 200. The
                // 0.001 factor makes the division floating point. Math.Round with no mode rounds
                // halves to even, so 12.5 becomes 12 and 13.5 becomes 14.
                WARGRQM = Math.Round((WARGRLFD / (0.001 * WARWBRT)),0).ToString();
                dwInput["WARGRQM"] = WARGRQM;  //进卷面米重量 G/平米面重量

                //重新计算千米重
                Int64 WARSTDLG = Convert.ToInt64(dwInput["WARSTDLG"].ToString());
                // The old field value read here is discarded; only the computed value is stored.
                string WARSTDGW = dwInput["WARSTDGW"].ToString();
                // With WARGRLFD 300 and WARSTDLG 1000: 300 × 1000 × 0.001 = 300.
                WARSTDGW = Math.Round((WARGRLFD * WARSTDLG * 0.001 ),0).ToString();
                dwInput["WARSTDGW"] = WARSTDGW;

                //重新计算散卷缝头千纬
                Int64 WARFDDIS = Convert.ToInt64(dwInput["WARFDDIS"].ToString());
                string WATSDSCH = dwInput["WATSDSCH"].ToString();
                // The constant factors reduce to WARSTDLG × WARFDDIS × 0.00001 / 2.54. With
                // WARSTDLG 1000 and WARFDDIS 5000 that is 50 / 2.54 ≈ 19.69, stored as 20. When
                // the method gets this far, this value replaces the 7800 set above.
                WATSDSCH = Math.Round((10 * WARSTDLG * 0.001 * 100 * WARFDDIS * 0.01 / 2.54 * 0.001), 0).ToString();
                dwInput["WATSDSCH"] = WATSDSCH;  //散卷缝头千纬

                //重新计算合卷千米重
                Int64 WAFGRLFD = Convert.ToInt64(dwInput["WAFGRLFD"].ToString());
                // The finished-side fields repeat the raw-side formulas, using WAFGRLFD, WAFBRTL
                // and WAFSTDLG in place of their raw counterparts.
                Int64 WAFSTDLG = Convert.ToInt64(dwInput["WAFSTDLG"].ToString());
                Int64 WAFBRTL = Convert.ToInt64(dwInput["WAFBRTL"].ToString());
                string WAFGRQM = dwInput["WAFGRQM"].ToString();
                // With WAFGRLFD 280 and WAFBRTL 1400: 280 / (0.001 × 1400) = 280 / 1.4 = 200.
                WAFGRQM = Math.Round((WAFGRLFD / (0.001 * WAFBRTL)),0).ToString();
                dwInput["WAFGRQM"] = WAFGRQM;
                string WAFSTDGW = dwInput["WAFSTDGW"].ToString();
                // Carries an extra factor of 0.1 compared with WARSTDGW. With WAFGRLFD 300 and
                // WAFSTDLG 1000: 300 × 1000 × 0.0001 = 30.
                WAFSTDGW = Math.Round((WAFGRLFD * WAFSTDLG * 0.001 * 0.1), 0).ToString();
                dwInput["WAFSTDGW"] = WAFSTDGW;
                bReturn= true;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return bReturn;
        }

        /// <summary>
        /// 检查数据
        /// </summary>
        /// <param name="dwInput"></param>
        /// <param name="MsgValidate"></param>
        /// <returns></returns>
        bool ValidateWTGEW(DataRow dwInput, ref string MsgValidate)
        {
            // Checks only that mandant and article are non-blank. A missing column throws; the
            // exception is logged and the method gives false with MsgValidate unchanged.
            bool bReturn = false;
            try
            {
                if (dwInput["WTGMANDANT"].ToString().Trim() == "")
                {
                    MsgValidate = "MANDANT 为空";
                    return bReturn;
                }
                if (dwInput["WTGART"].ToString().Trim() == "")
                {
                    MsgValidate = "ART 为空";
                    return bReturn;
                }
                return true;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return bReturn;
        }

        /// <summary>
        /// 重置业务资料集
        /// </summary>
        /// <param name="setData"></param>
        /// <param name="setDispo"></param>
        public void ReSet(DataSet setData, DataSet setDispo)
        {
            // Stores the caller's DataSet objects themselves, so later changes on either side are
            // seen by both. One such change is the merging of query results into SetData in the
            // first Execute overload.
            try
            {
                this.SetData = setData;
                this.SetDispo = setDispo;
                // Set before the INTEXMAP checks, so the user id changes even when the method
                // returns early.
                this.UserID = "INTEX   ";
                #region INTEXMAP
                // Without an INTEXMAP table or row, the key fields keep their previous values. On
                // a fresh instance these are the padded defaults, and Delete and the Execute
                // deletes then use them as keys.
                if (this.SetData.Tables.Contains("INTEXMAP") == false)
                {
                    return;
                }
                if (this.SetData.Tables["INTEXMAP"].Rows.Count == 0)
                {
                    return;
                }
                // Only the first INTEXMAP row is read; any further rows are ignored.
                DataRow row = this.SetData.Tables["INTEXMAP"].Rows[0];
                this.ITXMANDANT = row["ITXMANDANT"].ToString();
                this.ITXCADID = row["ITXCADID"].ToString();

                this.ITXFART = row["ITXFART"].ToString();
                this.ITXFVAR = row["ITXFVAR"].ToString();
                this.ITXFCOLOR = row["ITXFCOLOR"].ToString();
                this.ITXFFINISH = row["ITXFFINISH"].ToString();

                this.ITXGART = row["ITXGART"].ToString();
                this.ITXGVAR = row["ITXGVAR"].ToString();
                this.ITXGCOLOR = row["ITXGCOLOR"].ToString();

                this.ITXBART = row["ITXBART"].ToString();
                this.ITXBVAR = row["ITXBVAR"].ToString();
                this.ITXBCOLOR = row["ITXBCOLOR"].ToString();

                this.ITXUSER = row["ITXUSER"].ToString();
                this.ITXDATE = row["ITXDATE"].ToString();
                this.CADCHAR = row["CADCHAR"].ToString();
                this.ITXCHAR = row["ITXCHAR"].ToString();
                #endregion
            }
            catch (Exception ex)
            {
                // A column missing from INTEXMAP stops the copy at that field. Fields copied
                // before it keep their new values, and the rest keep their old ones.
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        public void Delete()
        {
            // All deletes share one try block. The first one that throws skips the remaining ones,
            // and the method returns normally after logging, so the caller gets no signal of a
            // partial delete.
            try
            {
                // The F fields key WASTAMM and WASTPASS. ITXCADID keys WTSCHUSS, WTEINZ, WTPASS
                // and WTSAER. The G fields key WAFARBEN, WTGEW, WASTKE and WASTGA. The B fields
                // key the remaining tables, so ReSet must have loaded all three groups for the
                // right records to go.
                this.INTEXDBC.DeleteWASTAMM(this.ITXMANDANT, this.ITXFART, this.ITXFVAR);
                this.INTEXDBC.DeleteWTSCHUSS(this.ITXMANDANT, this.ITXCADID);
                this.INTEXDBC.DeleteWAFARBEN(this.ITXMANDANT, this.ITXGART, this.ITXGVAR, this.ITXGCOLOR);
                this.INTEXDBC.DeleteWTEINZ(this.ITXMANDANT, this.ITXCADID);
                this.INTEXDBC.DeleteWASTPASS(this.ITXMANDANT, this.ITXFART, this.ITXFVAR);
                this.INTEXDBC.DeleteWTPASS(this.ITXMANDANT, this.ITXCADID);
                this.INTEXDBC.DeleteWTGEW(this.ITXMANDANT, this.ITXGART, this.ITXGVAR);
                this.INTEXDBC.DeleteWASTKE(this.ITXMANDANT, this.ITXGART, this.ITXGVAR, this.ITXGCOLOR);
                this.INTEXDBC.DeleteWASTGA(this.ITXMANDANT, this.ITXGART, this.ITXGVAR, this.ITXGCOLOR);
                this.INTEXDBC.DeleteBSSATZ(this.ITXMANDANT, this.ITXBART);
                this.INTEXDBC.DeleteWTSAER(this.ITXMANDANT, this.ITXCADID);

                // BHSATZ also takes the B variant, and BSFARB and BASTGA take variant and colour.
                // BSSATZ and BSGROE are keyed by mandant and article alone, so they cover every
                // variant of ITXBART.
                this.INTEXDBC.DeleteBHSATZ(this.ITXMANDANT, this.ITXBART, this.ITXBVAR);
                this.INTEXDBC.DeleteBSGROE(this.ITXMANDANT, this.ITXBART);
                this.INTEXDBC.DeleteBSFARB(this.ITXMANDANT, this.ITXBART, this.ITXBVAR, this.ITXBCOLOR);
                this.INTEXDBC.DeleteBASTGA(this.ITXMANDANT, this.ITXBART, this.ITXBVAR, this.ITXBCOLOR);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public bool Execute(bool IsUpdateVa=false)
        {
            DataSet resultSet = new DataSet();
            bool bValid = false;
            string MsgValidate = "";
            #region 临时定义
            DataRow rowWASTAMM = null;
            DataRow rowWTGEW = null;
            DataRow rowWASTPASS = null;
            DataRow rowWTPASS = null;
            DataRow rowVAART = null;
            DataRow rowVAFARBEN = null;

            // Read before the try block. A missing or empty DATADISPO table throws to the caller
            // instead of returning false, and the finally status is not raised. The row is passed
            // to every save call that takes a flow argument.
            DataRow rowFlow = this.SetDispo.Tables["DATADISPO"].Rows[0];
            string WAART, WAVAR, WABESCHICH;
            string Stufe;
            string WABESCHICHRows = "";


            string StrSTUFE;
            DataRow[] drAPZUORD;
            DataTable dtAPZUORD = new DataTable();
            #endregion

            #region 变量定义
            /// <summary>
            /// 技术参数
            /// </summary>
            DataTable dtWASTAMM;
            /// <summary>
            /// 品质数据-面料技术-规格
            /// </summary>
            DataTable dtWTGEW;
            /// <summary>
            /// 成检数据
            /// </summary>
            DataTable dtWASTPASS;
            /// <summary>
            /// 品质数据-机台速度-成品
            /// </summary>
            DataTable dtWTPASS;
            /// <summary>
            /// 颜色
            /// </summary>
            DataTable dtWAFARBEN;
            /// <summary>
            /// 物料信息
            /// </summary>
            DataTable dtVAART = null;
            /// <summary>
            /// 面料常规染色
            /// </summary>
            DataTable dtVAFARBEN = null;
            /// <summary>
            /// 开机数据
            /// </summary>
            DataTable dtWDECK = null;

            #endregion

            try
            {
                // A new connector is built from the base class connection and proxy on each run
                // and replaces any existing one, including the one set by the constructor.
                INTEXDBC = new INTEXDBC(this.OracleDB, this.proxy);

                // The name indexer yields null for an absent table, and the Rows access below then
                // throws into the catch, giving false. Only WTPASS may be missing or empty.
                dtWASTAMM = SetData.Tables["WASTAMM"];
                dtWTGEW = SetData.Tables["WTGEW"];
                dtWASTPASS = SetData.Tables["WASTPASS"];
                dtWTPASS = SetData.Tables["WTPASS"];
                dtWAFARBEN = SetData.Tables["WAFARBEN"];


                // Each required table must have a row, and only its first row is used. Every early
                // return still passes through the finally block, which raises a second
                // StopProgress.
                if (dtWASTAMM.Rows.Count == 0)
                {
                   EventDispatcher.Instance.RaiseStatus("WASTAMM没有数据",  StatusEventType.StopProgress);
                    return false;
                }
                else
                {
                    rowWASTAMM = dtWASTAMM.Rows[0];
                }
                if (dtWTGEW.Rows.Count == 0)
                {
                   EventDispatcher.Instance.RaiseStatus("WTGEW没有数据",  StatusEventType.StopProgress);
                    return false;
                }
                else
                {
                    rowWTGEW = dtWTGEW.Rows[0];
                }
                if (dtWASTPASS.Rows.Count == 0)
                {
                    EventDispatcher.Instance.RaiseStatus("WASTPASS没有数据", StatusEventType.StopProgress);
                    return false;
                }
                else
                {
                    rowWASTPASS = dtWASTPASS.Rows[0];
                }
                // When WTPASS is missing or empty, rowWTPASS stays null and is handed as null to
                // SaveWTPASS further down.
                if (dtWTPASS != null)
                {
                    if (dtWTPASS.Rows.Count > 0)
                    {
                        rowWTPASS = dtWTPASS.Rows[0];
                    }
                }
                // WAFARBEN must have at least one row, but no single row is picked here; all its
                // rows are scanned below.
                if (dtWAFARBEN.Rows.Count == 0)
                {
                    EventDispatcher.Instance.RaiseStatus("WAFARBEN没有数据", StatusEventType.StopProgress);
                    return false;
                }

                // Validation also rewrites the derived weight fields on rowWASTAMM, so the WASTAMM
                // row saved next holds the recomputed values.
                bValid = this.ValidateWASTAMM(rowWASTAMM, ref MsgValidate);
                if (bValid == false)
                {
                    EventDispatcher.Instance.RaiseStatus("ValidateWASTAMM未通过检查:" + MsgValidate, StatusEventType.StopProgress);
                    return false;
                }
                // Re-reads the first row already assigned above. A WTGEW failure returns false
                // with only the finally message, and its MsgValidate text is not reported.
                rowWTGEW = this.SetData.Tables["WTGEW"].Rows[0];
                bValid = this.ValidateWTGEW(rowWTGEW, ref MsgValidate);
                if (bValid == false)
                {
                    return false;
                }

                // APZUORD is required. If it is absent, the first Select below throws on a null
                // table and the run ends with false after WASTAMM has been saved.
                dtAPZUORD = this.SetData.Tables["APZUORD"];
                //保存WASTAMM
                INTEXDBC.SaveWASTAMM(rowWASTAMM, rowFlow);

                // Stufe, WAART and WAVAR are reused for each stage's APZUORD filter. From the
                // outer-fabric step on, they no longer hold the WASTAMM article, so status texts
                // show whichever article was set last.
                Stufe = "F";
                WABESCHICH = "";
                WAART = rowWASTAMM["WAART"].ToString();
                WAVAR = rowWASTAMM["WAVAR"].ToString();
                // When several rows carry a marker, the last one wins. WABESCHICH comes from the
                // last row whose WAFZUART is exactly "C", and WABESCHICHRows from the last with
                // "B". Values such as "C1" match neither, and with no "C" row WABESCHICH stays
                // empty.
                foreach (DataRow rowFarben in dtWAFARBEN.Rows)
                {
                    string WAFZUART = rowFarben["WAFZUART"].ToString();
                    if (WAFZUART == "C")  //成品分三种颜色时：第一个数组码都输为C; 第二个数组码都输为C1; 第三个数组码都输为C2
                    {
                        WABESCHICH = rowFarben["WAFZUSATZ"].ToString();
                    }
                    if (WAFZUART == "B")
                    {
                        WABESCHICHRows = rowFarben["WAFZUSATZ"].ToString();
                    }
                }

                // The key row takes ITXMANDANT from ReSet. The article is space-padded and passed
                // through Left with a width of 24 before the query.
                DataRow keyVAART = SETINTEXDB.VAART.NewRow();
                keyVAART["VAAMANDANT"] = this.ITXMANDANT;
                keyVAART["VAAART"] = Left(WAART + "                 ", 24);
                resultSet = INTEXDBC.QueryVAART(keyVAART, 2);
                // Merging puts the query result into the caller's SetData. dtVAART then also holds
                // any VAART rows SetData already had, so Rows[0] may be an existing row rather
                // than one just fetched.
                SetData.Merge(resultSet);
                dtVAART = SetData.Tables["VAART"];
                // When no material record exists, rowVAFARBEN and dtWDECK stay null, and the later
                // colour copy and VA update are skipped.
                if (dtVAART.Rows.Count > 0)
                {
                    rowVAART = dtVAART.Rows[0];

                    DataRow keyVAFARBEN = SETINTEXDB.VAFARBEN.NewRow();
                    // The colour key takes mandant and collection from the chosen VAART row and
                    // uses the "C" colour padded and cut to 10.
                    keyVAFARBEN["VAFMANDANT"] = rowVAART["VAAMANDANT"].ToString();
                    keyVAFARBEN["VAFART"] = Left(WAART + "              ", 24);
                    keyVAFARBEN["VAFKOLL"] = rowVAART["VAAKOLL"].ToString();
                    keyVAFARBEN["VAFFARBE"] = Left(WABESCHICH + "                    ", 10);
                    resultSet = INTEXDBC.QueryVAFARBEN(keyVAFARBEN, 2);
                    SetData.Merge(resultSet);
                    dtVAFARBEN = SetData.Tables["VAFARBEN"];
                    // Keeps the last VAFARBEN row. After the merge this may be a row that was
                    // already in SetData. It supplies VAFBESCHICH for the "B" colour rows when
                    // they are saved.
                    foreach (DataRow drVAFARBEN in dtVAFARBEN.Rows)
                    {
                        rowVAFARBEN = drVAFARBEN;
                    }

                    // WDECK is keyed with an article width of 20, unlike the 24 used for VAART and
                    // VAFARBEN.
                    DataRow keyWDECK = SETINTEXDB.WDECK.NewRow();
                    keyWDECK["WDMANDANT"] = this.ITXMANDANT;
                    keyWDECK["WDART"] = Left(WAART + "               ", 20);
                    keyWDECK["WDFARBE"] = Left(WABESCHICH + "               ", 10);
                    resultSet = INTEXDBC.QueryWDECK(keyWDECK, 2);
                    SetData.Merge(resultSet);
                    dtWDECK = SetData.Tables["WDECK"];
                }

                EventDispatcher.Instance.RaiseStatus("保存WASTAMM:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.StartProgress);
                StrSTUFE = "APZART='" + WAART + "' AND APZVAR='" + WAVAR + "' AND APZSTUFE='" + Stufe + "'";
                drAPZUORD = dtAPZUORD.Select(StrSTUFE);

                //增加外层布的处理
                Stufe = "R";
                    // The outer fabric is named by WASTAMM's WAVWART and WAVWVAR. The stage "R"
                    // APZUORD rows for that article and variant are the ones saved here.
                    WAART = rowWASTAMM["WAVWART"].ToString();
                    WAVAR = rowWASTAMM["WAVWVAR"].ToString();

                    StrSTUFE = "APZART='" + WAART + "' AND APZVAR='" + WAVAR + "' AND APZSTUFE='" + Stufe + "'";
                    drAPZUORD = dtAPZUORD.Select(StrSTUFE);
                    //save APZUORD
                    foreach (DataRow dr in drAPZUORD)
                    {
                        this.INTEXDBC.SaveAPZUORD(dr, rowFlow);
                    }

                EventDispatcher.Instance.RaiseStatus("保存InsertWABIND:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                // SDDAT, WTEINZ, WTSCHUSS, WTSAER, WASTKE, WASTGA, BSSATZ, BHSATZ, BSFARB, BSGROE,
                // BASTGA and GSCOLOR are indexed with no Contains check. Each must exist in
                // SetData: a missing one throws and the run ends with false after the earlier
                // saves have been issued.
                foreach (DataRow rr in SetData.Tables["SDDAT"].Rows)
                {
                    INTEXDBC.SaveSDDAT(rr);
                }

                EventDispatcher.Instance.RaiseStatus("保存WTEINZ:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["WTEINZ"].Rows)
                {
                    INTEXDBC.SaveWTEINZ(rr, "50.24");
                }
                EventDispatcher.Instance.RaiseStatus("保存WTGEW:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                // WTGEW, WASTPASS and WTPASS save only the first row picked above; any extra rows
                // in those tables are not written.
                INTEXDBC.SaveWTGEW(rowWTGEW, "50.24");
                EventDispatcher.Instance.RaiseStatus("保存WASTPASS:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                INTEXDBC.SaveWASTPASS(rowWASTPASS, "50.24");
                EventDispatcher.Instance.RaiseStatus("保存WTSCHUSS:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["WTSCHUSS"].Rows)
                {
                    INTEXDBC.SaveWTSCHUSS(rr, "50.24");
                }
                EventDispatcher.Instance.RaiseStatus("开始保存WTPASS:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                INTEXDBC.SaveWTPASS(rowWTPASS, "50.24");
                EventDispatcher.Instance.RaiseStatus("开始保存WTSAER:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["WTSAER"].Rows)
                {
                    INTEXDBC.SaveWTSAER(rr, "50.24");
                }
                EventDispatcher.Instance.RaiseStatus("开始保存WAFARBEN:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                // dtWAFARBEN is non-null here, because its row count was already read above
                // without an exception.
                if (dtWAFARBEN != null)
                {
                    foreach (DataRow rr in dtWAFARBEN.Rows)
                    {
                        //写色染及开机数据
                        if (rr["WAFZUART"].ToString() == "B")
                        {
                            // "B" rows get VAFBESCHICH from the found VAFARBEN row before saving,
                            // which also changes those rows in SetData. WABESCHICHRows was
                            // captured earlier, so the status texts still show the old value.
                            if (rowVAFARBEN != null)
                            {
                                rr["WAFZUSATZ"] = rowVAFARBEN["VAFBESCHICH"];
                            }
                        }
                        INTEXDBC.SaveWAFARBEN(rr, "50.24");
                    }
                }
                EventDispatcher.Instance.RaiseStatus("开始保存WASTKE:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["WASTKE"].Rows)
                {
                    INTEXDBC.SaveWASTKE(rr, rowFlow);
                }
                EventDispatcher.Instance.RaiseStatus("开始保存WASTGA:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                // Delete-then-save. If the first WASTGA row already exists in the database (query
                // option 1), all WASTGA records for the G key are deleted, and then every row in
                // the table is saved.
                if (SetData.Tables["WASTGA"].Rows.Count > 0)
                {
                    DataRow rWASTGA = SetData.Tables["WASTGA"].Rows[0];
                    resultSet = INTEXDBC.QueryWASTGA(rWASTGA, 1);
                    if (resultSet.Tables.Count > 0)
                    {
                        if (resultSet.Tables[0].Rows.Count > 0)
                        {
                            // The delete key comes from ITXMANDANT, ITXGART, ITXGVAR and ITXGCOLOR
                            // set by ReSet, not from rWASTGA. Both must describe the same article
                            // for the old records to be cleared.
                            INTEXDBC.DeleteWASTGA(this.ITXMANDANT, this.ITXGART, this.ITXGVAR, this.ITXGCOLOR);
                        }
                    }

                }
                foreach (DataRow rr in SetData.Tables["WASTGA"].Rows)
                {
                    INTEXDBC.SaveWASTGA(rr, rowFlow);
                }
                // rowVAFARBEN is set only when a VAART row was found, so this branch needs both
                // lookups to have succeeded. The rows written back are the merged SetData tables,
                // including any rows that were there before the queries.
                if (IsUpdateVa && rowVAFARBEN != null)//切换增加，其他不变--修改备注
                {
                    EventDispatcher.Instance.RaiseStatus("开始保存VA0710:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                    foreach (DataRow rr in dtVAART.Rows)
                    {
                        INTEXDBC.UpdateVAART(rr,"50.24");
                    }
                    foreach (DataRow rr in dtVAFARBEN.Rows)
                    {
                        INTEXDBC.UpdateVAFARBEN(rr,"50.24",1);
                    }
                    EventDispatcher.Instance.RaiseStatus("开始保存WDECK:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                    // The merged WDECK rows are sent to UpdateWDECK, so existing records are
                    // expected rather than new ones.
                    foreach (DataRow rr in dtWDECK.Rows)
                    {
                        INTEXDBC.UpdateWDECK(rr, "50.24");
                    }
                }


                EventDispatcher.Instance.RaiseStatus("开始保存BSSATZ:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["BSSATZ"].Rows)
                {
                    INTEXDBC.SaveBSSATZ(rr, rowFlow);
                }
                EventDispatcher.Instance.RaiseStatus("开始保存BHSATZ:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["BHSATZ"].Rows)
                {
                    // After each BHSATZ row is saved, its stage "B" APZUORD rows are saved too.
                    // Assignments therefore follow each row's BHKART and BHKVAR rather than the
                    // ITXB fields.
                    INTEXDBC.SaveBHSATZ(rr, rowFlow);


                    Stufe = "B";
                    WAART = rr["BHKART"].ToString();
                    WAVAR = rr["BHKVAR"].ToString();

                    StrSTUFE = "APZART='" + WAART + "' AND APZVAR='" + WAVAR + "' AND APZSTUFE='" + Stufe + "'";
                    drAPZUORD = dtAPZUORD.Select(StrSTUFE);
                    //save APZUORD
                    foreach (DataRow dr in drAPZUORD)
                    {
                        INTEXDBC.SaveAPZUORD(dr, rowFlow);
                    }
                }
                EventDispatcher.Instance.RaiseStatus("开始保存BSFARB:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["BSFARB"].Rows)
                {
                    INTEXDBC.SaveBSFARB(rr, rowFlow);
                }
                EventDispatcher.Instance.RaiseStatus("开始保存BSGROE:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["BSGROE"].Rows)
                {
                    INTEXDBC.SaveBSGROE(rr, rowFlow);
                }
                EventDispatcher.Instance.RaiseStatus("开始保存BASTGA:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                // Same delete-then-save rule as WASTGA, keyed by the B fields.
                if (SetData.Tables["BASTGA"].Rows.Count > 0)
                {
                    DataRow rBASTGA = SetData.Tables["BASTGA"].Rows[0];
                    resultSet = INTEXDBC.QueryBASTGA(rBASTGA, 1);
                    if (resultSet.Tables.Count > 0)
                    {
                        if (resultSet.Tables[0].Rows.Count > 0)
                        {
                            // BASTGAD records for the same key are deleted along with BASTGA. New
                            // BASTGAD rows are saved below only when SetData has that table.
                            INTEXDBC.DeleteBASTGA(this.ITXMANDANT, this.ITXBART, this.ITXBVAR, this.ITXBCOLOR);
                            INTEXDBC.DeleteBASTGAD(this.ITXMANDANT, this.ITXBART, this.ITXBVAR, this.ITXBCOLOR);
                        }
                    }
                }
                EventDispatcher.Instance.RaiseStatus("开始保存BASTGA:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["BASTGA"].Rows)
                {
                    INTEXDBC.SaveBASTGA(rr, rowFlow);
                }
                if (SetData.Tables.Contains("BASTGAD"))
                {
                    foreach (DataRow rr in SetData.Tables["BASTGAD"].Rows)
                    {
                        INTEXDBC.SaveBASTGAD(rr, rowFlow);
                    }
                }

                EventDispatcher.Instance.RaiseStatus("开始保存GSCOLOR:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                // Saves each GSCOLOR row. WAART and WAVAR end up as the last row's GSCART and
                // GSCVAR, which the final status text shows.
                foreach (DataRow rr in SetData.Tables["GSCOLOR"].Rows)
                {
                    INTEXDBC.SaveGSCOLOR(rr, "50.24");

                    Stufe = "Y";
                    WAART = rr["GSCART"].ToString();
                    WAVAR = rr["GSCVAR"].ToString();

                    StrSTUFE = "APZART='" + WAART + "' AND APZVAR='" + WAVAR + "' AND APZSTUFE='" + Stufe + "'";
                    drAPZUORD = dtAPZUORD.Select(StrSTUFE);
                }

                // Raised on success; the finally block then raises a second StopProgress with the
                // short text.
                EventDispatcher.Instance.RaiseStatus("保存完成:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.StopProgress);

            }
            catch (Exception ex)
            {
                // Any exception inside the try, including one from a missing table, is logged and
                // reported as false. Saves already issued are not rolled back in this method.
                Tracer.Error(ex.StackTrace, ex);
                return false;
            }
            finally
            {
                EventDispatcher.Instance.RaiseStatus("保存完成", StatusEventType.StopProgress);
            }
            return true;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public bool Execute(int option,bool IsUpdateVa = false)
        {
            // Follows the same sequence as the other overload, with three differences. The VAART,
            // VAFARBEN and WDECK query results stay local instead of being merged into SetData.
            // The fetched VAART rows are changed before being written. The VA update also covers
            // SetData's optional VAART, VAFARBEN, WDECK and VKPOS tables.
            DataSet resultSet = new DataSet();
            bool bValid = false;
            string MsgValidate = "";
            #region 临时定义
            DataRow rowWASTAMM = null;
            DataRow rowWTGEW = null;
            DataRow rowWASTPASS = null;
            DataRow rowWTPASS = null;
            DataRow rowVAART = null;
            DataRow rowVAFARBEN = null;

            // Read outside the try, as in the other overload, so a missing or empty DATADISPO
            // throws to the caller.
            DataRow rowFlow = this.SetDispo.Tables["DATADISPO"].Rows[0];
            string WAART, WAVAR, WABESCHICH;
            string Stufe;
            string WABESCHICHRows = "";


            string StrSTUFE;
            DataRow[] drAPZUORD;
            DataTable dtAPZUORD = new DataTable();
            #endregion

            #region 变量定义
            /// <summary>
            /// 技术参数
            /// </summary>
            DataTable dtWASTAMM;
            /// <summary>
            /// 品质数据-面料技术-规格
            /// </summary>
            DataTable dtWTGEW;
            /// <summary>
            /// 成检数据
            /// </summary>
            DataTable dtWASTPASS;
            /// <summary>
            /// 品质数据-机台速度-成品
            /// </summary>
            DataTable dtWTPASS;
            /// <summary>
            /// 颜色
            /// </summary>
            DataTable dtWAFARBEN;
            /// <summary>
            /// 物料信息
            /// </summary>
            DataTable dtVAART = null;
            /// <summary>
            /// 面料常规染色
            /// </summary>
            DataTable dtVAFARBEN = null;
            /// <summary>
            /// 开机数据
            /// </summary>
            DataTable dtWDECK = null;
            #endregion

            try
            {
                // The connector is replaced on every run, as in the other overload.
                INTEXDBC = new INTEXDBC(this.OracleDB, this.proxy);

                dtWASTAMM = SetData.Tables["WASTAMM"];
                dtWTGEW = SetData.Tables["WTGEW"];
                dtWASTPASS = SetData.Tables["WASTPASS"];
                dtWTPASS = SetData.Tables["WTPASS"];
                dtWAFARBEN = SetData.Tables["WAFARBEN"];

              
                // An absent WASTAMM table returns false with no specific status, though the
                // finally message is still raised. The other required tables have no null check
                // and throw into the catch instead.
                if (dtWASTAMM==null)
                {
                    return false;
                }
                if (dtWASTAMM.Rows.Count == 0)
                {
                    EventDispatcher.Instance.RaiseStatus("WASTAMM没有数据",  StatusEventType.StopProgress);
                    return false;
                }
                else
                {
                    rowWASTAMM = dtWASTAMM.Rows[0];
                }
                if (dtWTGEW.Rows.Count == 0)
                {
                    EventDispatcher.Instance.RaiseStatus("WTGEW没有数据",  StatusEventType.StopProgress);
                    return false;
                }
                else
                {
                    rowWTGEW = dtWTGEW.Rows[0];
                }
                if (dtWASTPASS.Rows.Count == 0)
                {
                    EventDispatcher.Instance.RaiseStatus("WASTPASS没有数据",  StatusEventType.StopProgress);
                    return false;
                }
                else
                {
                    rowWASTPASS = dtWASTPASS.Rows[0];
                }
                if (dtWTPASS != null)
                {
                    if (dtWTPASS.Rows.Count > 0)
                    {
                        rowWTPASS = dtWTPASS.Rows[0];
                    }
                }
                if (dtWAFARBEN.Rows.Count == 0)
                {
                    EventDispatcher.Instance.RaiseStatus("WAFARBEN没有数据", StatusEventType.StopProgress);
                    return false;
                }

                // Validates and recomputes WASTAMM exactly as the other overload does, writing the
                // derived fields into the caller's row.
                bValid = this.ValidateWASTAMM(rowWASTAMM, ref MsgValidate);
                if (bValid == false)
                {
                    EventDispatcher.Instance.RaiseStatus("ValidateWASTAMM未通过检查:" + MsgValidate, StatusEventType.StopProgress);
                    return false;
                }
                rowWTGEW = this.SetData.Tables["WTGEW"].Rows[0];
                bValid = this.ValidateWTGEW(rowWTGEW, ref MsgValidate);
                if (bValid == false)
                {
                    return false;
                }

                dtAPZUORD = this.SetData.Tables["APZUORD"];
                //保存WASTAMM
                INTEXDBC.SaveWASTAMM(rowWASTAMM, rowFlow);

                Stufe = "F";
                WABESCHICH = "";
                WAART = rowWASTAMM["WAART"].ToString();
                WAVAR = rowWASTAMM["WAVAR"].ToString();
                // Colour selection follows the same last-match rule as the other overload.
                foreach (DataRow rowFarben in dtWAFARBEN.Rows)
                {
                    string WAFZUART = rowFarben["WAFZUART"].ToString();
                    if (WAFZUART == "C")
                    {
                        WABESCHICH = rowFarben["WAFZUSATZ"].ToString();
                    }
                    if (WAFZUART == "B")
                    {
                        WABESCHICHRows = rowFarben["WAFZUSATZ"].ToString();
                    }
                }

                DataRow keyVAART = SETINTEXDB.VAART.NewRow();
                keyVAART["VAAMANDANT"] = this.ITXMANDANT;
                keyVAART["VAAART"] = Left(WAART + "                 ", 24);
                resultSet = INTEXDBC.QueryVAART(keyVAART, 2);
                // The fetched material rows are changed here and written back in the IsUpdateVa
                // branch below, before SetData's own VAART rows.
                dtVAART = resultSet.Tables["VAART"];
                // dtVAART is read straight from the query result. If that result has no VAART
                // table, Rows throws and the run ends with false.
                if (dtVAART.Rows.Count > 0)
                {
                    // Every fetched row gets VAADART set to the padded article cut to 20,
                    // VAADKUNDNR to eight zeros, VAALO to two spaces and VAABESTANDF to "J". These
                    // changes happen on every run, before the IsUpdateVa check.
                    foreach (DataRow drVAART in dtVAART.Rows)
                    {
                        drVAART["VAADART"] = Left(WAART + "               ", 20);
                        drVAART["VAADKUNDNR"] = "00000000";
                        drVAART["VAALO"] = "  ";
                        drVAART["VAABESTANDF"] = "J";
                    }
                        // Unlike in the merging overload, Rows[0] here is always a freshly fetched
                        // row.
                        rowVAART = dtVAART.Rows[0];

                    DataRow keyVAFARBEN = SETINTEXDB.VAFARBEN.NewRow();
                    keyVAFARBEN["VAFMANDANT"] = rowVAART["VAAMANDANT"].ToString();
                    keyVAFARBEN["VAFART"] = Left(WAART + "              ", 24);
                    keyVAFARBEN["VAFKOLL"] = rowVAART["VAAKOLL"].ToString();
                    keyVAFARBEN["VAFFARBE"] = Left(WABESCHICH + "                    ", 10);
                    resultSet = INTEXDBC.QueryVAFARBEN(keyVAFARBEN, 2);
                    dtVAFARBEN = resultSet.Tables["VAFARBEN"];
                    // The last fetched VAFARBEN row supplies VAFBESCHICH for the "B" colour rows.
                    // It is null when the query returned no rows.
                    foreach (DataRow drVAFARBEN in dtVAFARBEN.Rows)
                    {
                        rowVAFARBEN = drVAFARBEN;
                    }

                    DataRow keyWDECK = SETINTEXDB.WDECK.NewRow();
                    keyWDECK["WDMANDANT"] = this.ITXMANDANT;
                    keyWDECK["WDART"] = Left(WAART + "               ", 20);
                    keyWDECK["WDFARBE"] = Left(WABESCHICH + "               ", 10);
                    resultSet = INTEXDBC.QueryWDECK(keyWDECK, 2);
                    dtWDECK = resultSet.Tables["WDECK"];
                }

                EventDispatcher.Instance.RaiseStatus("保存WASTAMM:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.StartProgress);
                StrSTUFE = "APZART='" + WAART + "' AND APZVAR='" + WAVAR + "' AND APZSTUFE='" + Stufe + "'";
                drAPZUORD = dtAPZUORD.Select(StrSTUFE);

                //增加外层布的处理
                Stufe = "R";
                // As in the other overload, stage "R" assignments follow the outer-fabric article
                // named by WAVWART and WAVWVAR.
                WAART = rowWASTAMM["WAVWART"].ToString();
                WAVAR = rowWASTAMM["WAVWVAR"].ToString();

                StrSTUFE = "APZART='" + WAART + "' AND APZVAR='" + WAVAR + "' AND APZSTUFE='" + Stufe + "'";
                drAPZUORD = dtAPZUORD.Select(StrSTUFE);
                //save APZUORD
                foreach (DataRow dr in drAPZUORD)
                {
                    this.INTEXDBC.SaveAPZUORD(dr, rowFlow);
                }

                EventDispatcher.Instance.RaiseStatus("保存InsertWABIND:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["SDDAT"].Rows)
                {
                    INTEXDBC.SaveSDDAT(rr);
                }

                EventDispatcher.Instance.RaiseStatus("保存WTEINZ:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["WTEINZ"].Rows)
                {
                    INTEXDBC.SaveWTEINZ(rr, "50.24");
                }
                EventDispatcher.Instance.RaiseStatus("保存WTGEW:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                INTEXDBC.SaveWTGEW(rowWTGEW, "50.24");
                EventDispatcher.Instance.RaiseStatus("保存WASTPASS:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                INTEXDBC.SaveWASTPASS(rowWASTPASS, "50.24");
                EventDispatcher.Instance.RaiseStatus("保存WTSCHUSS:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["WTSCHUSS"].Rows)
                {
                    INTEXDBC.SaveWTSCHUSS(rr, "50.24");
                }
                EventDispatcher.Instance.RaiseStatus("开始保存WTPASS:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                // rowWTPASS may be null here when WTPASS is missing or empty.
                INTEXDBC.SaveWTPASS(rowWTPASS, "50.24");
                EventDispatcher.Instance.RaiseStatus("开始保存WTSAER:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["WTSAER"].Rows)
                {
                    INTEXDBC.SaveWTSAER(rr, "50.24");
                }
                EventDispatcher.Instance.RaiseStatus("开始保存WAFARBEN:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                if (dtWAFARBEN != null)
                {
                    foreach (DataRow rr in dtWAFARBEN.Rows)
                    {
                        //写色染及开机数据
                        if (rr["WAFZUART"].ToString() == "B")
                        {
                            // When no VAART or no VAFARBEN row was found, rowVAFARBEN is null and
                            // the "B" rows keep their own WAFZUSATZ.
                            if (rowVAFARBEN != null)
                            {
                                rr["WAFZUSATZ"] = rowVAFARBEN["VAFBESCHICH"];
                            }
                        }
                        INTEXDBC.SaveWAFARBEN(rr, "50.24");
                    }
                }
                EventDispatcher.Instance.RaiseStatus("开始保存WASTKE:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["WASTKE"].Rows)
                {
                    INTEXDBC.SaveWASTKE(rr, rowFlow);
                }
                EventDispatcher.Instance.RaiseStatus("开始保存WASTGA:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                // Same delete-then-save rule as the other overload, keyed by the G fields from
                // ReSet.
                if (SetData.Tables["WASTGA"].Rows.Count > 0)
                {
                    DataRow rWASTGA = SetData.Tables["WASTGA"].Rows[0];
                    resultSet = INTEXDBC.QueryWASTGA(rWASTGA, 1);
                    if (resultSet.Tables.Count > 0)
                    {
                        if (resultSet.Tables[0].Rows.Count > 0)
                        {
                            INTEXDBC.DeleteWASTGA(this.ITXMANDANT, this.ITXGART, this.ITXGVAR, this.ITXGCOLOR);
                        }
                    }

                }
                foreach (DataRow rr in SetData.Tables["WASTGA"].Rows)
                {
                    INTEXDBC.SaveWASTGA(rr, rowFlow);
                }
                // The fetched material rows are written first. Each VA-side table of SetData is
                // written only if SetData contains it. This covers the case where the caller did not
                // load them. WDECK is saved here rather than updated.
                if (IsUpdateVa)//切换增加，其他不变--修改备注
                {
                    // dtVAART is non-null here because its row count was read above. If the query
                    // found no material, this loop does nothing.
                    foreach (DataRow rr in dtVAART.Rows)
                    {
                        INTEXDBC.UpdateVAART(rr, "50.24");
                    }
                    if (SetData.Tables.Contains("VAART"))
                    {
                        EventDispatcher.Instance.RaiseStatus("开始保存VA0710:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                        foreach (DataRow rr in SetData.Tables["VAART"].Rows)
                        {
                            INTEXDBC.UpdateVAART(rr, "50.24");
                        }
                    }
                    if (SetData.Tables.Contains("VAFARBEN"))
                    {
                        foreach (DataRow rr in SetData.Tables["VAFARBEN"].Rows)
                        {
                            INTEXDBC.UpdateVAFARBEN(rr, "50.24", 1);
                        }
                    }
                    EventDispatcher.Instance.RaiseStatus("开始保存WDECK:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                    if (SetData.Tables.Contains("WDECK"))
                    {
                        foreach (DataRow rr in SetData.Tables["WDECK"].Rows)
                        {
                            INTEXDBC.SaveWDECK(rr, "50.24");
                        }
                    }

                    // VKPOS is written only in this overload, and only when IsUpdateVa is set and
                    // SetData contains the table.
                    if (SetData.Tables.Contains("VKPOS"))
                    {
                        foreach (DataRow rr in SetData.Tables["VKPOS"].Rows)
                        {
                            INTEXDBC.SaveVKPOS(rr, "", 2);
                        }
                    }
                }


                EventDispatcher.Instance.RaiseStatus("开始保存BSSATZ:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["BSSATZ"].Rows)
                {
                    INTEXDBC.SaveBSSATZ(rr, rowFlow);
                }
                EventDispatcher.Instance.RaiseStatus("开始保存BHSATZ:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["BHSATZ"].Rows)
                {
                    // As in the other overload, each BHSATZ row brings its stage "B" assignments
                    // along.
                    INTEXDBC.SaveBHSATZ(rr, rowFlow);


                    Stufe = "B";
                    WAART = rr["BHKART"].ToString();
                    WAVAR = rr["BHKVAR"].ToString();

                    StrSTUFE = "APZART='" + WAART + "' AND APZVAR='" + WAVAR + "' AND APZSTUFE='" + Stufe + "'";
                    drAPZUORD = dtAPZUORD.Select(StrSTUFE);
                    //save APZUORD
                    foreach (DataRow dr in drAPZUORD)
                    {
                        INTEXDBC.SaveAPZUORD(dr, rowFlow);
                    }
                }
                EventDispatcher.Instance.RaiseStatus("开始保存BSFARB:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["BSFARB"].Rows)
                {
                    INTEXDBC.SaveBSFARB(rr, rowFlow);
                }
                EventDispatcher.Instance.RaiseStatus("开始保存BSGROE:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["BSGROE"].Rows)
                {
                    INTEXDBC.SaveBSGROE(rr, rowFlow);
                }
                EventDispatcher.Instance.RaiseStatus("开始保存BASTGA:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                // Delete-then-save for BASTGA and BASTGAD works as in the other overload, keyed by
                // the B fields.
                if (SetData.Tables["BASTGA"].Rows.Count > 0)
                {
                    DataRow rBASTGA = SetData.Tables["BASTGA"].Rows[0];
                    resultSet = INTEXDBC.QueryBASTGA(rBASTGA, 1);
                    if (resultSet.Tables.Count > 0)
                    {
                        if (resultSet.Tables[0].Rows.Count > 0)
                        {
                            INTEXDBC.DeleteBASTGA(this.ITXMANDANT, this.ITXBART, this.ITXBVAR, this.ITXBCOLOR);
                            INTEXDBC.DeleteBASTGAD(this.ITXMANDANT, this.ITXBART, this.ITXBVAR, this.ITXBCOLOR);
                        }
                    }
                }
                EventDispatcher.Instance.RaiseStatus("开始保存BASTGA:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                foreach (DataRow rr in SetData.Tables["BASTGA"].Rows)
                {
                    INTEXDBC.SaveBASTGA(rr, rowFlow);
                }
                if (SetData.Tables.Contains("BASTGAD"))
                {
                    foreach (DataRow rr in SetData.Tables["BASTGAD"].Rows)
                    {
                        INTEXDBC.SaveBASTGAD(rr, rowFlow);
                    }
                }

                EventDispatcher.Instance.RaiseStatus("开始保存GSCOLOR:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.RunningProgress);
                // GSCOLOR is optional here. In the other overload its absence ends the run with
                // false.
                if (SetData.Tables.Contains("GSCOLOR"))
                {
                    foreach (DataRow rr in SetData.Tables["GSCOLOR"].Rows)
                    {

                        INTEXDBC.SaveGSCOLOR(rr, "50.24");

                        Stufe = "Y";
                        WAART = rr["GSCART"].ToString();
                        WAVAR = rr["GSCVAR"].ToString();

                        StrSTUFE = "APZART='" + WAART + "' AND APZVAR='" + WAVAR + "' AND APZSTUFE='" + Stufe + "'";
                        drAPZUORD = dtAPZUORD.Select(StrSTUFE);
                    }
                }
                EventDispatcher.Instance.RaiseStatus("保存完成:" + WAART + WAVAR + WABESCHICH + WABESCHICHRows, StatusEventType.StopProgress);

            }
            catch (Exception ex)
            {
                // Logged and reported as false. Writes already issued stay as they are in this
                // method.
                Tracer.Error(ex.StackTrace, ex);
                return false;
            }
            finally
            {
                EventDispatcher.Instance.RaiseStatus("保存完成", StatusEventType.StopProgress);
            }
            return true;
        }
    }
}
