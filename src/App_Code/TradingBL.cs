/*
 * Reads the WAVE_API_KEY setting and flattens a DataTable into delimited text.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace FT.TradingBL
{
    public static class ConfigManager
    {
        public static string WAVE_API_KEY
        {
            get { return ConfigurationManager.AppSettings["WAVE_API_KEY"]; }
        }
    }

    public static class FECommonMethod
    {
        public static string ProcessDataTable(DataTable dt, string colsep, string rowsep)
        {
            List<string> rows = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                rows.Add(string.Join(colsep, dr.ItemArray));
            }
            // For example, rows (1,a) and (2,b) with "|" and ";" give "1|a;2|b"; an empty table
            // gives an empty string.
            return string.Join(rowsep, rows);
        }
    }
}
