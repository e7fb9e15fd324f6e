/*
 * Converts a DataTable into a list of objects by copying each row's cells into the writable public
 * properties whose names match column names. Values whose runtime type matches the property type
 * are assigned directly. Otherwise a few conversions are chosen from the property's type name, and
 * properties of other mismatched types keep their default.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections.Generic;

namespace ZENVIVEL.Data.ToolCommon
{
    public class Common
    {
        /// <summary>
        /// datatable转换为list,转换为对应类型的list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataTable">datatable</param>
        /// <returns></returns>
        public static List<T> DataTableToList<T>(DataTable dataTable) where T : new()
        {
            try
            {
                // 定义集合    
                List<T> ts = new List<T>();

                Type type = typeof(T); // 获得此模型的类型   
                string tempName = "";

                // An empty table gives an empty list; each row yields one new T, added in row
                // order.
                foreach (DataRow dr in dataTable.Rows)
                {
                    T t = new T();

                    PropertyInfo[] propertys = typeof(T).GetProperties();
                    foreach (PropertyInfo pi in propertys)
                    {
                        tempName = pi.Name; // 检测此属性是否有对应的列名   

                        if (!pi.CanWrite) continue;

                        if (dataTable.Columns.Contains(tempName))
                        {
                            object value = dr[tempName];
                            // DBNull cells are skipped, leaving the property at whatever the T
                            // constructor set.
                            if (value != DBNull.Value)
                            {
                                if (pi.PropertyType.ToString() != value.GetType().ToString())
                                {
                                    // Chosen by substring of the lowercased type name, checked
                                    // int, then string, then bool: a column holding the long 5 for
                                    // an int property gives "system.int32", which contains "int",
                                    // so Convert.ToInt32 stores 5.
                                    if (pi.PropertyType.ToString().ToLower().Contains("int"))
                                    {
                                        pi.SetValue(t, Convert.ToInt32(value), null);
                                    }
                                    else if (pi.PropertyType.ToString().ToLower().Contains("string"))
                                    {
                                        pi.SetValue(t, value.ToString(), null);
                                    }
                                    else if (pi.PropertyType.ToString().ToLower().Contains("bool"))
                                    {
                                        // For example, a numeric 1 in the column of a bool
                                        // property, whose type name "system.boolean" contains
                                        // "bool" but neither "int" nor "string", becomes true.
                                        pi.SetValue(t, Convert.ToBoolean(value), null);
                                    }
                                }
                                else
                                {
                                    pi.SetValue(t, value, null);
                                }
                            }
                        }
                    }

                    ts.Add(t);
                }
                return ts;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    }
}
