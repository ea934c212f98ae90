namespace IdentificationLib
{
    /// <summary>
    /// Raised by RunIdentification when a run ends: with the final excitation table and the
    /// result file, or with empty args when it ended on an error.
    /// </summary>
    public delegate void IdentificationConclusionEvent(object sender, IdentificationConclusion_EventArgs e);
}
