/*
 * Draws a microphone icon in a Viewbox and fills its volume-bar shape with a brush, bottom-up, in
 * proportion to a percentage. The image tree is built on Loaded, so BaseImage, VolumeImage and
 * VolumeBrush must be set before loading. VolumeImage must be non-null, since its size is read
 * there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UICommons.CustomControl
{
    public sealed class MicVolumeUC : Viewbox
    {
        public MicVolumeUC(int offset)
        {
            mOffset = offset;
            this.Loaded += OnLoaded;
        }
        public ImageSource BaseImage { get; set; }
        public ImageSource VolumeImage { get; set; }
        public Brush VolumeBrush { get; set; }
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            var grid = new Grid();
            this.Child = grid;

            mMicBaseImage = new Image()
            {
                Name = "img_micBase",
                Source = BaseImage,
                Stretch = Stretch.None,
                VerticalAlignment = VerticalAlignment.Bottom,
            };
            grid.Children.Add(mMicBaseImage);

            mMicVolumeImage = new Image
            {
                Name = "MicVolumeImg",
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 0, mOffset),
                Source = VolumeImage
            };
            grid.Children.Add(mMicVolumeImage);

            mVolumeGrid = new Grid
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Width = VolumeImage.Width,
                Margin = new Thickness(0, 0, 0, mOffset)
            };
            grid.Children.Add(mVolumeGrid);

            mVolumnRowDef = new RowDefinition()
            {
                Name = "VolumnValueGrid",
                Height = new GridLength(0, GridUnitType.Pixel)
            };
            mVolumeGrid.RowDefinitions.Add(mVolumnRowDef);
            VisualBrush vb = new VisualBrush();
            vb.Visual = mMicVolumeImage;
            // The volume image masks the fill grid, so the brush shows only where the volume image
            // is opaque.
            mVolumeGrid.OpacityMask = vb;

            mVolBorder = new Border
            {
                 Name = "VolBorder",
                 Background = VolumeBrush
            };
            mVolumeGrid.Children.Add(mVolBorder);
        }

        /// <summary>
        /// Does nothing before Loaded has built the grid. Values strictly between 0 and 100 move a
        /// fifth of the way toward 100. Example: 50 becomes 60, and with a 20 px VolumeImage the
        /// fill is 12 px tall. Values of 0, 100 and anything outside that range are used unchanged.
        /// </summary>
        public void UpdateVolumeValue(double dPersent)
        {
            if(mVolumeGrid != null)
            {
                if(dPersent > 0 && dPersent < 100)
                {
                    dPersent += (100-dPersent)*0.20;
                }
                mVolumnRowDef.Height = new GridLength((dPersent * VolumeImage.Height) / 100, GridUnitType.Pixel);
            }
        }

        private Image mMicBaseImage = null;
        private Image mMicVolumeImage = null;
        private RowDefinition mVolumnRowDef = null;
        private Border mVolBorder = null;
        private Grid mVolumeGrid = null;
        private int mOffset = 0;
    }
}
