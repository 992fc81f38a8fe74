/*
 * Declares the IContainer field components for the partial ProdUpgradeForm class.
 */
namespace FenriFen
{
    public partial class ProdUpgradeForm
    {
        private System.ComponentModel.IContainer components;
    }
}
