/*
 * Holds a category as an id and a name, with a typed list of them. Equality needs both the id and
 * the name to match, so CategoryList.Contains, which goes through Equals, finds a category only
 * when both agree.
 */
using System;
using System.Collections;

namespace ImageStoreNET.Classes.Data
{
    /// <summary>
    /// A category that files are tagged with. Serialised with the mirroring XML record.
    /// </summary>
    [Serializable]
    public class Category
    {
        public Category() { }

        public Category(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; set; }
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            Category other = obj as Category;
            return other != null && other.Id == Id && other.Name == Name;
        }

        /// <summary>
        /// Hashing on Id alone stays consistent with Equals, since equal categories share an Id;
        /// same-id categories with different names simply share a hash value.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }
    }

    [Serializable]
    public class CategoryList : CollectionBase
    {
        public Category this[int index]
        {
            get { return (Category)List[index]; }
        }

        public int Add(Category category)
        {
            return List.Add(category);
        }

        public bool Contains(Category category)
        {
            return List.Contains(category);
        }
    }
}
