/*
 * Declares a wizard page: its control and titles, a CanContinue flag with a ValuesChanged event, a
 * relevance flag, and Activate and Deactivate hooks that are told which WizardDirection the wizard
 * is moving.
 */
using System;
using System.Windows.Forms;

namespace WcfRawDataReaderClient
{
    internal interface IWizardPage
    {
        UserControl PageControl { get; }
        string Title { get; }
        string Subtitle { get; }
        bool CanContinue { get; }
        event EventHandler ValuesChanged;
        bool IsRelevant { get; }
        bool Deactivate(WizardDirection direction);
        void Activate(WizardDirection direction);
    }

    /// <summary>
    /// The way the wizard moves between pages.
    /// </summary>
    internal enum WizardDirection
    {
        Forward,
        Back
    }
}
