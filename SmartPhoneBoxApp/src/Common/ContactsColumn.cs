/*
 * Describes one contacts column by its id, name, editability, remark and whether it holds phone
 * numbers; the copy constructor clones another instance field by field.
 */
namespace SmartPhoneBoxApp.Common
{
    public class ContactsColumn
    {
        public ContactsColumn() { }

        /// <summary>
        /// Copies all five properties from model into the new instance, so string values are shared
        /// references; a null model throws NullReferenceException.
        /// </summary>
        public ContactsColumn(ContactsColumn model)
        {
            id = model.id;
            name = model.name;
            isedit = model.isedit;
            remark = model.remark;
            isphonecolumn = model.isphonecolumn;
        }
        /// <summary>
        /// 自增ID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 是否可编辑标题
        /// </summary>
        public bool isedit { set; get; }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string remark { set; get; }

        /// <summary>
        /// 是否为号码列
        /// </summary>
        public bool isphonecolumn { get; set; } = false;
    }
}
