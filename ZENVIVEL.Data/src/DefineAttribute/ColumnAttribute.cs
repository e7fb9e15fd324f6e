/*
 * Attribute carrying a column name and flags for primary key, auto-increment and being left out of
 * updates.
 */
using System;

namespace ZENVIVEL.Data.DefineAttribute
{
    public class ColumnAttribute : Attribute
    {
        public string Name { get; set; }

        public bool PrimarkKey { get; set; }

        public bool AutoIncrement { get; set; }

        /// <summary>
        /// 是否不做更新
        /// </summary>
        public bool IsNoUpdate { get; set; }
    }
}
