/*
 * Overrides only the toolstrip and status strip gradient colours of ProfessionalColorTable with
 * greys; every other colour keeps the base table's value.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NumPlace
{
    // ツールバーとステータスバーの配色
    public class CustomProfessionalRenderer : ProfessionalColorTable
    {
        /// <summary>
        /// The three stops darken from WhiteSmoke to LightGray.
        /// </summary>
        public override Color ToolStripGradientBegin { get { return Color.WhiteSmoke; } }
        public override Color ToolStripGradientMiddle { get { return Color.Gainsboro; } }
        public override Color ToolStripGradientEnd { get { return Color.LightGray; } }
        public override Color StatusStripGradientBegin { get { return Color.WhiteSmoke; } }
        public override Color StatusStripGradientEnd { get { return Color.LightGray; } }
    }
}
