namespace zenmetor.Telbeto
{
    /// <summary>
    /// Model class for the ModifiedGroupAttribute message.
    /// </summary>
    public class ModifiedGroupAttribute
    {
        /// <summary>
        /// The value is an object, so any payload type can be stored and is printed through its own
        /// ToString.
        /// </summary>
        public ModifiedGroupAttribute(
        string name,
        object value)
        {
            this.name = name;
            this.value = value;
        }

        // default constructor
        public ModifiedGroupAttribute()
        {
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <returns>The name.</returns>
        public string name {get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <returns>The value.</returns>
        public object value { get; set; }

        /// <summary>
        /// Indented six spaces so it nests under the modifiedAttributes label of
        /// GroupAndModifiedAttributes.
        /// </summary>
        public override string ToString()
        {
            return "      name: " + name +
                "\n      value: " + value;
        }
    }
}
