/*
 * Holds one field's change for a log: which object and field, the old and new text, and a Type
 * that classifies the change. Type starts as None and is recalculated only by FillType, which
 * callers run after setting ValueOld and ValueNew.
 */
using System;

namespace Kit.Helpers
{
    public class ItemLog
    {
        #region Constructor
        public ItemLog(string name, string title = null)
        {            
            this.Type = ItemLogTypes.None;
            this.Name = name ?? string.Empty;
            this.Title = title ?? string.Empty;
        }

        public ItemLog(object objectId, string objectType, string name, string title = null)
            : this(name, title)
        {
            this.ObjectId = objectId;
            this.ObjectType = objectType ?? string.Empty;
        }
        #endregion

        #region Member
        public ItemLogTypes Type { get; set; }

        public object ObjectId { get; set; }

        public string ObjectType { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string ValueOld { get; set; }

        public string ValueNew { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Null and empty count alike. Old null and new "5" gives Create; old "5" and new "" gives
        /// Delete; "5" to "6" gives Update; "5" to "5", or both empty, gives None. Values compare
        /// ordinally with case, and a whitespace-only value counts as present.
        /// </summary>
        public ItemLog FillType()
        {
            bool checkOld = !string.IsNullOrEmpty(this.ValueOld);
            bool checkNew = !string.IsNullOrEmpty(this.ValueNew);

            if ((!checkOld) && (!checkNew))
            {
                this.Type = ItemLogTypes.None;
                return this;
            }

            if ((!checkOld) && (checkNew))
            {
                this.Type = ItemLogTypes.Create;
                return this;
            }

            if (checkOld && (!checkNew))
            {
                this.Type = ItemLogTypes.Delete;
                return this;
            }

            if (!this.ValueOld.Equals(this.ValueNew))
            {
                this.Type = ItemLogTypes.Update;
                return this;
            }

            this.Type = ItemLogTypes.None;
            return this;
        }
        #endregion
    }
}
