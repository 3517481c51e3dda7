using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using StringResource = GrapeCity.Common.Resources.LicenseResource;

namespace C1.Win.InputPanel
{
    [ToolboxItem(false)]
    public class C1InputPanelBase : C1.Framework.XView
    {
        /// <summary>
        /// Hidden from the editor, and assignments are ignored, so reads always come from the base.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Point ScrollPosition
        {
            get
            {
                return base.ScrollPosition;
            }
            set
            {
            }
        }
    }
}
