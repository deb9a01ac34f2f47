// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.GamerPrivileges.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// What a signed-in profile may do.
    /// </summary>
    public class GamerPrivileges
    {
        private bool allowPurchaseContent;

        internal GamerPrivileges(bool allowPurchaseContent)
        {
            this.allowPurchaseContent = allowPurchaseContent;
        }

        /// <summary>Gets whether the profile may buy content.</summary>
        public bool AllowPurchaseContent
        {
            get { return this.allowPurchaseContent; }
        }
    }
}
