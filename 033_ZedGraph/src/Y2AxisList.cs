/*
 * Keeps an ordered list of Y2Axis objects that can be found by position, by case-insensitive title
 * text or by case-insensitive string tag, each search returning the first match. Lookups that fail
 * give null or -1 instead of throwing. Cloning copies every axis, so the new list shares no Y2Axis
 * instances with the old one.
 */
using System;
using System.Collections.Generic;

namespace ZedGraph
{
    /// <summary>
    /// A strongly-typed list of <see cref="Y2Axis"/> objects.
    /// </summary>
    [Serializable]
    public class Y2AxisList : List<Y2Axis>, ICloneable
    {
        /// <summary>
        /// Create a new <see cref="Y2AxisList"/> collection with default values.
        /// </summary>
        public Y2AxisList()
            : base()
        {
        }

        /// <summary>
        /// The Copy Constructor.
        /// </summary>
        /// <param name="rhs">The <see cref="Y2AxisList"/> to copy from</param>
        public Y2AxisList(Y2AxisList rhs)
        {
            // Each axis is cloned as well, so changing an axis in the copy leaves the source
            // list's axis unchanged.
            foreach (Y2Axis rhsItem in rhs)
                Add((Y2Axis)rhsItem.Clone());
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Typed form of ICloneable.Clone, which delegates here; both go through the copy
        /// constructor.
        /// </summary>
        public Y2AxisList Clone()
        {
            return new Y2AxisList(this);
        }

        /// <summary>
        /// Indexer to return a <see cref="Y2Axis"/> from this collection based on its 
        /// position (index) in the collection.
        /// </summary>
        /// <param name="index">The position (index) within the collection for the desired
        /// object.</param>
        /// <returns>Returns the desired <see cref="Y2Axis"/> object.</returns>
        public new Y2Axis this[int index]
        {
            get
            {
                // An index outside 0..Count-1 returns null instead of throwing, so callers must
                // test the result for null.
                if (index >= 0 && index < this.Count)
                    return base[index] as Y2Axis;
                else
                    return null;
            }
        }

        /// <summary>
        /// Indexer to return a <see cref="Y2Axis"/> from this collection based on its 
        /// <see cref="ZedGraph.Axis.Title"/>.Text value.
        /// </summary>
        /// <param name="title">The name of the desired <see cref="Y2Axis"/>.</param>
        /// <returns>The requested <see cref="Y2Axis"/> object if the name is
        /// valid, otherwise a null reference (Nothing in Visual Basic).</returns>
        public Y2Axis this[string title]
        {
            // Uses the title search below, so lookup by title is case-insensitive and gives the
            // first axis with that title.
            get
            {
                // look for the specified title
                int index = IndexOf(title);

                // if its found, then return the object reference
                if (index >= 0)
                    return this[index];

                // Otherwise, return null.
                return null;
            }
        }

        /// <summary>
        /// Indexer to get the position index of a specified <see cref="ZedGraph.Axis"/> in
        /// this collection.
        /// </summary>
        /// <param name="title">The <see cref="Axis.Title"/> of the desired
        /// <see cref="Y2Axis"/>
        /// </param>
        /// <returns>An ordinal index that indicates the position of the <see cref="Y2Axis"/>
        /// in this collection</returns>
        public int IndexOf(string title)
        {
            int i = 0;
            foreach (Y2Axis rhsItem in this)
            {
                // Compares with case ignored, so "Speed" and "SPEED" match; if several axes share
                // a title, the lowest index wins.
                if (string.Compare(rhsItem.Title._text, title, true) == 0)
                    return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Indexer to get the position index of a specified <see cref="ZedGraph.Axis"/> in
        /// this collection.
        /// </summary>
        /// <param name="tagStr">The <see cref="Axis.Tag"/> of the desired
        /// <see cref="Y2Axis"/>
        /// </param>
        /// <returns>An ordinal index that indicates the position of the <see cref="Y2Axis"/>
        /// in this collection</returns>
        public int IndexOfTag(string tagStr)
        {
            int i = 0;
            foreach (Y2Axis rhsItem in this)
            {
                // Axes whose Tag is not a string, including a null Tag, are skipped and never
                // match.
                if (rhsItem.Tag is string && string.Compare((string)rhsItem.Tag, tagStr, true) == 0)
                    return i;
                i++;
            }
            return -1;
        }


        /// <summary>
        /// This method adds a default <see cref="Y2Axis"/> object to the collection, and returns its
        /// ordinal position as the value.
        /// </summary>
        /// <returns>An ordinal index that indicates the position of the <see cref="Y2Axis"/>
        /// in this collection</returns>
        public int Add(string title)
        {
            Y2Axis rhsLineObj = new Y2Axis(title);
            Add(rhsLineObj);
            // The new axis was appended at the end, so its index is Count - 1; with two axes
            // already present this returns 2.
            return Count - 1;
        }
    }
}
