/*
 * Command-line driver for INTEXTECHData. It either answers a production-order query straight away,
 * or loads an XML data file into the object and runs one save or delete job on it. The XML's
 * DATADISPO table is moved into a second data set before both sets go to ReSet, and ReSet runs
 * before Execute or Delete. Exit code 0 means the job ran; 2 means the arguments were not
 * understood.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;
using WPFExcelReport;

namespace INTEXTECH.Example
{
    /// <summary>
    /// 示例：运行技术参数类的各项功能
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Without INTEX_DB a local default database is used.
            string connectionString = Environment.GetEnvironmentVariable("INTEX_DB") ?? "Server=localhost;Database=intex;User ID=intex;Password=intex";
            INTEXTECHData tech = new INTEXTECHData(new OracleConnection(connectionString), new IntexReptServBLClient(), "INTEX   ");
            // Status events go to standard output; Tracer writes logged errors to standard error.
            EventDispatcher.Instance.OnStatus += (message, type) => Console.WriteLine(type + ": " + message);

            // The query form needs exactly three arguments and does not read any XML file.
            if (args.Length == 3 && args[0] == "hasabpos")
            {
                Console.WriteLine("HasABPOS(" + args[1] + ", " + args[2] + "): " + tech.HasABPOS(args[1], args[2]));
                return 0;
            }
            if (args.Length < 2 || Array.IndexOf(new[] { "execute", "execute-option", "delete" }, args[0]) < 0)
            {
                Console.Error.WriteLine("usage: hasabpos ART VAR | execute FILE [va] | execute-option FILE [va] | delete FILE");
                return 2;
            }

            // The whole XML file becomes one data set, and it must hold a DATADISPO table.
            DataSet setData = new DataSet();
            setData.ReadXml(args[1]);
            DataTable dispo = setData.Tables["DATADISPO"];
            // A DataTable can belong to only one DataSet, so it has to leave setData before
            // setDispo can take it.
            setData.Tables.Remove(dispo);
            DataSet setDispo = new DataSet();
            setDispo.Tables.Add(dispo);
            tech.ReSet(setData, setDispo);

            // For example, 'execute data.xml va' makes IsUpdateVa true; any other or missing third
            // argument leaves it false.
            bool IsUpdateVa = args.Length > 2 && args[2] == "va";
            if (args[0] == "execute")
            {
                Console.WriteLine("Execute(" + IsUpdateVa + "): " + tech.Execute(IsUpdateVa));
            }
            else if (args[0] == "execute-option")
            {
                Console.WriteLine("Execute(0, " + IsUpdateVa + "): " + tech.Execute(0, IsUpdateVa));
            }
            else
            {
                tech.Delete();
                Console.WriteLine("Delete: done");
            }
            return 0;
        }
    }
}
