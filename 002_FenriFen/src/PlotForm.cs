/*
 * Plot options dialog: the getters return the checkbox and Y-range values, and the setters parse
 * strings through Form1's converters.
 */
using System.Windows.Forms;

namespace FenriFen
{
	public partial class PlotForm : Form
	{
		public PlotForm()
		{
			InitializeComponent();
		}

		public bool GetLegend()
		{
			return this.legend.Checked;
		}
		
		public void SetLegend(string s)
		{
			this.legend.Checked = Form1.ConvertToBoolean(s);
		}

		public bool GetGrid()
		{
			return this.grid.Checked;
		}
		
		public void SetGrid(string s)
		{
			this.grid.Checked = Form1.ConvertToBoolean(s);
		}
		
		public float GetYMin()
		{
			return (float) this.ymin.Value;
		}
		
		public void SetYMin(string s)
		{
			// Values outside the designer's -100000 to 100000 range make NumericUpDown throw
			// ArgumentOutOfRangeException, so both Y setters throw on such strings.
			this.ymin.Value = Form1.ConvertToDecimal(s);
		}
		
		public float GetYMax()
		{
			return (float) this.ymax.Value;
		}
		
		public void SetYMax(string s)
		{
			this.ymax.Value = Form1.ConvertToDecimal(s);
		}

	}
}
