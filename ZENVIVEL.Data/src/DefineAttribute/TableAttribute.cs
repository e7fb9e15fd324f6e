/*
 * Attribute holding one settable table name.
 */
using System;

namespace ZENVIVEL.Data.DefineAttribute
{
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
