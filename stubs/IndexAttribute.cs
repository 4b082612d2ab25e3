// Stand-in for the phone's Microsoft.Phone.Data.Linq.Mapping.IndexAttribute, which declares an
// index of a LINQ to SQL table on the phone. The in-memory database keeps no indexes.
using System;

namespace Microsoft.Phone.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IndexAttribute : Attribute
    {
        public string Columns { get; set; }
        public bool IsUnique { get; set; }
        public string Name { get; set; }
    }
}
