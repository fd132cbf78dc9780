using System.Windows.Forms;
using System.ComponentModel;

namespace Nonlinear.CustomerService.Reporting
{
    /// <summary>
    /// Modal Form for displaying details.
    /// </summary>
    /// <remarks>We do not want to use the Resgen'd form with defined initializeComponent here.
    /// Having the entire code in a file allows us to easily merge it with teh rest of the reporter</remarks>
    internal class DetailsForm : Form
	{
        #region Controls

        /// <summary>
        /// Text box showing the details
        /// </summary>
        private TextBox details;

        /// <summary>
        /// Stupid Close button - does nothing special
        /// </summary>
        private Button close;

        #endregion Controls

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// Initializes the form. Nothing special
        /// </summary>
        public DetailsForm()
		{
			// Size, position and text of the controls come from the form's resources. The close
			// button is the CancelButton, so Esc also closes the dialog with DialogResult.Cancel.
			InitializeComponent();
		}

        /// <summary>
        /// Clean up any resources being used.
        /// Nothing special for this form
        /// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// components is never assigned in this form, so it stays null and only the base
				// disposal runs.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailsForm));
            details = new System.Windows.Forms.TextBox();
            close = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // details
            // 
            resources.ApplyResources(details, "details");
            details.Name = "details";
            details.ReadOnly = true;
            // 
            // close
            // 
            resources.ApplyResources(close, "close");
            close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            close.Name = "close";
            // 
            // DetailsForm
            // 
            resources.ApplyResources(this, "$this");
            CancelButton = close;
            Controls.Add(close);
            Controls.Add(details);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DetailsForm";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();

		}

        /// <summary>
        /// Gets/sets the text in the details box.
        /// </summary>
        public string Details
        {
            get { return details.Text; }
            set 
            {
                // Replaces the whole text. The box is read-only, so the user can select and copy
                // it but not edit it.
                details.Text = value;
            }
        }
	}
}
