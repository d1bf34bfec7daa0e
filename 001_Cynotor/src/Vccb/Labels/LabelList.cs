/*
 * Models product labels as items held in an observable collection, so bound views get change
 * notifications; an extension method builds an item from a user account label message.
 */
namespace Cynotor.Vccb.Labels
{
    using System.Collections.ObjectModel;
    using Messages;

    public class LabelItem
    {
        public uint Product { get; set; }
        public uint Brand { get; set; }
        public uint WxxProduct { get; set; }

        public string Description { get; set; }
    }

    public class LabelList : ObservableCollection<LabelItem>
    {
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// Each numeric message field is read through Value and the description is cast to string,
        /// copying one message field into each property.
        /// </summary>
        static public LabelItem Convert(this UserAccountMessage.LabelInfo labelinfo)
        {
            LabelItem item = new LabelItem()
            {
                Product = labelinfo.m_uiProduct.Value,
                Brand = labelinfo.m_uiBrand.Value,
                WxxProduct = labelinfo.m_uiWxxProduct.Value,
                Description = (string)labelinfo.m_sDescription,
            };

            return item;
        }

    }
}
