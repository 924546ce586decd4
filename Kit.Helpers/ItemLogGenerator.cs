/*
 * Collects change-log entries for one object. Every entry added is copied into a new ItemLog
 * stamped with this generator's ObjectId and ObjectType, so whatever object identity the source
 * entry carried is replaced. Add and AddRange return the generator for chaining, and the copies
 * stay independent of the source entries afterwards.
 */
using System;
using System.Collections.Generic;

namespace Kit.Helpers
{
    public class ItemLogGenerator
    {
        #region Member
        public object ObjectId { get; set; }

        public string ObjectType { get; set; }

        public List<ItemLog> Items { get; set; } = new List<ItemLog>();
        #endregion

        #region Constructor        
        public ItemLogGenerator(object objectId, string objectType)
        {
            this.ObjectId = objectId;
            this.ObjectType = objectType;
        }
        #endregion

        #region Methods
        public ItemLogGenerator Add(ItemLog item)
        {
            // A null entry is ignored. Name and Title pass through the ItemLog constructor, so a
            // null set on the source after construction becomes an empty string in the copy.
            if (item != null)
            {
                this.Items.Add(new ItemLog(this.ObjectId, this.ObjectType, item.Name, item.Title)
                {
                    Type = item.Type,
                    ValueNew = item.ValueNew,
                    ValueOld =  item.ValueOld
                });
            }

            return this;
        }

        public ItemLogGenerator AddRange(IEnumerable<ItemLog> items)
        {
            if (!items.IsNullOrEmpty())
            {
                items.ForEach(item => 
                {
                    this.Items.Add(new ItemLog(this.ObjectId, this.ObjectType, item.Name, item.Title)
                    {
                        Type = item.Type,
                        ValueNew = item.ValueNew,
                        ValueOld = item.ValueOld
                    });
                });
            }

            return this;
        }
        #endregion
    }
}
