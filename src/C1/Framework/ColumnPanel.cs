namespace C1.Framework
{
    /// <summary>
    /// Lays its children out top to bottom, with the style's ChildSpacing.Height between them.
    /// </summary>
    public class ColumnPanel : StackPanel
    {
        public ColumnPanel()
        {
        }
    }
}
