namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    public partial class CheckCiteFormatViewModel
    {
        /// <summary>
        /// The citation engine for Doc, created by the CheckCiteFormat getter (or by ManageCites) and
        /// disposed by ResetDakotaInterfaces and UnSubscribeEvent.
        /// </summary>
        private Dakota.ClientFunctionality.CheckCiteFormat _checkCiteFormat;

        /// <summary>
        /// Created by the WordControl getter; ResetDakotaInterfaces drops it.
        /// </summary>
        private Telbeno.Zalsatia.Manager.WordControl _wordControl;
    }
}
