/*
 * Turns the fuel-grade enum into a bindable list of id and description pairs, built once by
 * reflection over each member's Description attribute.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Reflection;

namespace AutoBuddy.Models
{
    public enum FuleType
    {
        [Description("0#柴油")]
        CY0 = 1,
        [Description("90#汽油")]
        WQ90 = 2,
        [Description("93#汽油")]
        WQ93 = 3,
        [Description("97#汽油")]
        WQ97 = 4
    }

    public class FuleTypeClass : INotifyPropertyBase
    {
        public int TypeId { get; set; }
        public string TypeDesc { get; set; }
    }


    public static class FuleTypeHelper
    {
        private static readonly ObservableCollection<FuleTypeClass> typeList = new ObservableCollection<FuleTypeClass>();

        static FuleTypeHelper()
        {
            var type = typeof(DescriptionAttribute);
            int index = 1;
            // Ids count the described fields in the order GetFields returns them, starting at 1,
            // not the enum values. They match values 1 to 4 only while the fields come back in
            // declaration order and the values stay consecutive from 1.
            foreach (var field in typeof(FuleType).GetFields())
            {
                var attributes = field.GetCustomAttributes(type, true);
                if (attributes.Length > 0)
                {
                    typeList.Add(new FuleTypeClass { TypeId = index, TypeDesc = (attributes[0] as DescriptionAttribute).Description });
                    index++;
                }
            }
        }

        public static ObservableCollection<FuleTypeClass> GetList()
        {
            // Returns the single shared collection, so a change made by one caller is seen by
            // every later caller.
            return typeList;
        }
    }
}
