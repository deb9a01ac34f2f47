// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.AvatarExpression: a face, nothing drawn.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// An avatar's facial expression.
    /// </summary>
    public struct AvatarExpression
    {
        private AvatarEye leftEye;
        private AvatarEye rightEye;
        private AvatarEyebrow leftEyebrow;
        private AvatarEyebrow rightEyebrow;
        private AvatarMouth mouth;

        /// <summary>Gets or sets the left eye.</summary>
        public AvatarEye LeftEye
        {
            get { return this.leftEye; }
            set { this.leftEye = value; }
        }

        /// <summary>Gets or sets the right eye.</summary>
        public AvatarEye RightEye
        {
            get { return this.rightEye; }
            set { this.rightEye = value; }
        }

        /// <summary>Gets or sets the left eyebrow.</summary>
        public AvatarEyebrow LeftEyebrow
        {
            get { return this.leftEyebrow; }
            set { this.leftEyebrow = value; }
        }

        /// <summary>Gets or sets the right eyebrow.</summary>
        public AvatarEyebrow RightEyebrow
        {
            get { return this.rightEyebrow; }
            set { this.rightEyebrow = value; }
        }

        /// <summary>Gets or sets the mouth.</summary>
        public AvatarMouth Mouth
        {
            get { return this.mouth; }
            set { this.mouth = value; }
        }
    }
}
