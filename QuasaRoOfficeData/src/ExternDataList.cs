/*
 * Keeps an ordered collection of ExternDataBase items on top of CollectionBase, whose hooks reject
 * anything else, null included, on add, insert, remove and replace. Lookups scan linearly:
 * GetIndex by reference, GetById by the base Id, each returning the first match or -1 or null.
 * Typed subclasses hide these members with new, so which version runs depends on the static type
 * of the reference used.
 */
namespace QuasaRoOfficeData
{
    using System;
    
    public class ExternDataList : System.Collections.CollectionBase
    {
        public ExternDataList()
        {
        }
        
        public virtual ExternDataBase this[int i]
        {
            get 
            {
                return (ExternDataBase)List[i];
            }
            set
            {
                List[i] = value;
            }
        }
        
        public virtual int Add(ExternDataBase data)
        {
            return List.Add(data);
        }
        
        public virtual void Remove(ExternDataBase data)
        {
            List.Remove(data);
        }
        
        public virtual int GetIndex(ExternDataBase data)
        {
            for(int i=0; i< this.Count; i++)
            {
                // Compares references, since ExternDataBase defines no equality of its own, so a
                // separate object with the same id gives -1.
                if (this[i] == data)
                {
                    return i;
                }
            }
            return -1;
        }
        
        public virtual void Insert(int index, ExternDataBase data)
        {
            List.Insert(index, data) ;
        }
        
        /// <summary>
        /// Reads ExternDataBase.Id, which subclasses hide with their own field; their id constructors
        /// set the base id too.
        /// </summary>
        public virtual ExternDataBase GetById(int id)
        {
            for(int i=0; i < this.Count; i++)
            {
                if (this[i].Id == id)
                {
                    return this[i];
                }
            }
            
            return null;
        }

        protected override void OnInsert(int index, object value)
        {
            // Runs after OnValidate and before the item is stored in the inner list, so a throw
            // here leaves the list unchanged.
            if (! (value is ExternDataBase))
            {
                throw new ArgumentException("value must be of type ExternDataBase.", "value");
            }
        }
        
        protected override void OnRemove(int index, object value)
        {
            if (! (value is ExternDataBase))
            {
                throw new ArgumentException("value must be of type ExternDataBase.", "value");
            }
        }
        
        // **********************************
        // *** Set: called _after_ validation
        // **********************************
        protected override void OnSet(int index, object oldValue, object newValue)
        {   
            if (! (newValue is ExternDataBase))
            {
                throw new ArgumentException("newValue must be of type ExternDataBase.", "newValue");
            }
        }

        // **********************************
        // *** Validate: stop invalid objects
        // **********************************
        protected override void OnValidate(object value) 
        {
            // CollectionBase calls this first for Add, Insert, Remove and the indexer setter. A
            // null value fails the is test, so it throws ArgumentException as well.
            if (! (value is ExternDataBase)) 
            {
                throw new ArgumentException("value must be of type ExternDataBase.");
            }  
        }
    }
}
