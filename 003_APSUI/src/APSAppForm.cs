namespace APS_UI
{
    /// <summary>
    /// Signature for handlers given the APS manager that replaced the previous one.
    /// </summary>
    delegate void ApsManagerChangedEventHandler(IApsManager newManager);
}
