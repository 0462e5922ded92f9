namespace FireFormInterfaces.Forms2023
{
    /// <summary>
    /// IRS Form 1098-T, Tuition Statement, tax year 2023.
    /// </summary>
    public interface I_1098_T
    {
    }
}
