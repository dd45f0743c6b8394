using System;

namespace TangibleScript.Configuration
{
    /// <summary>
    /// An invalid entry in a level's "&lt;script&gt;.config.json".
    /// </summary>
    public class GridConfigurationError : Exception
    {
        public GridConfigurationError(string message) : base(message)
        {
        }
    }
}
