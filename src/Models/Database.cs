/*
 * LINQ to SQL context over a SQL CE file in isolated storage, exposing one table per entity class;
 * ConnectionString names that file, and the constructor accepts any connection string.
 */
using System.Data.Linq;

namespace AutoBuddy.Models
{
    public class Database : DataContext
    {
        // Specify the connection string as a static.
        public static string ConnectionString = "Data Source=isostore:/AutoBuddy.sdf";

        // Pass the connection string to the base class.
        public Database(string connectionString)
            : base(connectionString)
        { }

        public Table<CarModel> Cars
        {
            get
            {
                // GetTable returns the table for the mapped class, and rows are queried or
                // inserted through it.
                return this.GetTable<CarModel>();
            }
        }

        public Table<RefuelModel> Refuels
        {
            get
            {
                return this.GetTable<RefuelModel>();
            }
        }

        public Table<PriceModel> Prices
        {
            get
            {
                return this.GetTable<PriceModel>();
            }
        }
    }
}
