namespace ZalriLio.DLMAutomation.Compare.Compare
{
    public interface ILicensingFacade
    {
        /// <summary>
        /// Paired with DeactivateSerialNumber, which takes no serial.
        /// </summary>
        void ActivateSerialNumber (string serialNumber);

        void DeactivateSerialNumber ();
    }
}
