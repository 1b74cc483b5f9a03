/*
 * Gives plug-ins one OnRegist entry point that runs three overridable, empty-by-default hooks in
 * fixed order: live modules, panel layouts, then the rest.
 */
namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    public abstract class AbstractEntryPlug : IEntryPlug
    {
        #region IEntryPlug メンバ
        protected virtual void RegistLiveModule()
        {
        }

        protected virtual void RegistPanelLayout()
        {
        }

        protected virtual void RegistOthers()
        {
        }

        public void OnRegist()
        {
            RegistLiveModule();
            RegistPanelLayout();
            RegistOthers();
        }

        #endregion
    }
}
