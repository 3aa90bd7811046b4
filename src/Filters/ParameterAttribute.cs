using System;

namespace GALLANIX.WebServer.Filters
{
    /// <summary>Documents a route parameter of an action; it may stand more than once on one action.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }

        public string Description { get; }
    }
}
