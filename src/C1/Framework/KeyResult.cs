namespace C1.Framework
{
    /// <summary>
    /// What a field of a segmented editor (date or time) did with a typed key.
    /// </summary>
    public enum KeyResult
    {
        /// <summary>The key was not used; the field is unchanged.</summary>
        Unchanged,
        /// <summary>The key changed the field, which takes more keys.</summary>
        Partial,
        /// <summary>The key completed the field; the editor moves to the next one.</summary>
        Completed,
    }
}
