namespace zenmetor.Telbeto
{
    using System;

    /// <summary>
    /// Model class for the GroupAttribute and GroupAttributeNotification messages.
    /// </summary>
    public class GroupAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="zenmetor.Telbeto.GroupAttribute"/> class.
        /// </summary>
        /// <param name="name">Attribute name.</param>
        /// <param name="value">Attribute value.</param>
        public GroupAttribute(
            string name,
            object value)
        {
            // The value is held as a plain object, so any type the message carries can be stored;
            // it prints through its own ToString.
            this.name = name;
            this.value = value;
        }

        // default constructor
        public GroupAttribute()
        {
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <returns>The name.</returns>
        public string name { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <returns>The value.</returns>
        public object value { get; set; }

        /// <summary>
        /// A null name or value prints as nothing after its label, because string concatenation
        /// treats null as empty.
        /// </summary>
        public override string ToString()
        {           
            return
                "    name: " + name +
                "\n    value: " + value;
        }
    }
}
