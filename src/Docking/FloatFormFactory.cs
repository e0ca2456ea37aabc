/*
 * Form pool for floating dock windows. New forms are FloatForm instances, and retired FloatForms
 * are ended through Exit; any other form falls back to the base deletion, which closes it.
 */
using System.Windows.Forms;

namespace EvroVio.UI.Docking
{
    [System.ComponentModel.DesignerCategory("Code")]
    public class FloatFormFactory : UI.FormFactory
    {
        protected override Form CreateNewForm()
        {
            return new FloatForm();
        }

        protected override void DeleteOldForm(Form form)
        {
            if (form is FloatForm)
            {
                (form as FloatForm).Exit();
            }
            else
            {
                base.DeleteOldForm(form);
            }
        }
    }
}
