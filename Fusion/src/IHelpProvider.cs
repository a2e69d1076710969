using Fusion;
using System.Linq;

namespace Fusion 
{
    /// <summary>
    /// Provides online help for various Shell components.
    /// </summary>
    public interface IHelpProvider 
    {
        /// <summary>
        /// Invokes the help page associated with the specified topic.
        /// </summary>
        /// <param name="topic">A topic identifier</param>
        /// <remarks>
        /// This method can be used only from the UI thread.
        /// </remarks>
        [Threading("This method can be used only from the UI thread.")]
        void RequestHelp(string topic);        
    }
}
