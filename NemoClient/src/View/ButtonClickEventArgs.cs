using System;

namespace NemoClient.View
{
    /// <summary>
    /// A tool chosen on the annotation toolbar.
    /// </summary>
    public class ButtonClickEventArgs : EventArgs
    {
        public ButtonClickEventArgs(CommandType commandType)
        {
            CommandType = commandType;
        }

        public CommandType CommandType { get; private set; }
    }
}
