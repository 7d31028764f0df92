/*
 * Shows a decrypted preview of an encrypted TIFF and lets the user step through the other TIFFs in
 * the same folder, zoom with the mouse wheel and save the current result. The opener sets filePath
 * and password before Show. Window_Loaded decrypts that file, builds lstFile from its folder and
 * sets the title. preImage and nextImage move filePath to a neighbour in lstFile, and each move
 * resets the zoom and decrypts again with the same password. bmpDecrypted always holds the image
 * on screen, which imageSave_Click writes out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;

namespace ImageEncrypt
{
    /// <summary>
    /// ViewEncrypt.xaml 的交互逻辑
    /// </summary>
    public partial class ViewEncrypt : Window
    {
        /// <summary>
        /// Set by the caller before Show; it is updated during navigation and compared with
        /// FileInfo.FullName to find the current position.
        /// </summary>
        public string filePath;
        public ulong password;
        /// <summary>
        /// TIFF files of the current folder, .tif ones before .tiff ones, fixed once in
        /// Window_Loaded so indexes stay stable while navigating.
        /// </summary>
        public List<FileInfo> lstFile;

        /// <summary>
        /// The decrypted bitmap now on screen; saving encodes exactly this bitmap.
        /// </summary>
        BitmapSource bmpDecrypted;

        /// <summary>
        /// The first image is decoded before the folder is listed, and the lazy query is copied
        /// into a List so navigation indexes do not change.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            showDecryptImg(filePath, password);

            FileInfo fileInfo = new FileInfo(filePath);
            List<string> fileFilter = new List<string>();
            fileFilter.Add(".tif");
            fileFilter.Add(".tiff");


            DirectoryInfo folder = new DirectoryInfo(fileInfo.DirectoryName);
            IEnumerable<FileInfo> filesInDir = folder.EnumerateFiles();
            IEnumerable<FileInfo> filteredFiles = null;
            for (int i = 0; i < fileFilter.Count; i++)
            {
                string filt = fileFilter[i];
                IEnumerable<FileInfo> filesWithExt = filesInDir.Where(s => s.FullName.EndsWith(filt, StringComparison.OrdinalIgnoreCase));
                if (filteredFiles == null)
                {
                    filteredFiles = filesWithExt;
                }
                else
                {
                    filteredFiles = filteredFiles.Concat(filesWithExt);
                }
            }
            lstFile = new List<FileInfo>();
            foreach (var item in filteredFiles)
            {
                lstFile.Add(new FileInfo(item.FullName));
            }

            setTitle(filePath);
        }

        /// <summary>
        /// Decodes the first TIFF frame, reverses the swap with the stored password through
        /// Glb.randomSwapReverseTif, and replaces both bmpDecrypted and the displayed image.
        /// </summary>
        private void showDecryptImg(string path, ulong password)
        {
            Stream imageStreamSource = new FileStream(path, FileMode.Open,
                     FileAccess.Read, FileShare.Read);
            TiffBitmapDecoder decoder = new TiffBitmapDecoder(imageStreamSource,
                     BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            BitmapSource bmp = decoder.Frames[0];

            bmpDecrypted = Glb.randomSwapReverseTif(bmp, password);
            imageStreamSource.Close();

            image.Source = bmpDecrypted;
        }

        public ViewEncrypt()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts at index 1 because the first file has no predecessor; at the first file, or when
        /// filePath is not in the list, nothing changes. With five files and the current one at
        /// index 2, it moves to index 1 and the title shows [2/5].
        /// </summary>
        private void preImage()
        {
            for (int i = 1; i < lstFile.Count; i++)
            {
                if (filePath.Equals(lstFile[i].FullName))
                {
                    filePath = lstFile[i - 1].FullName;
                    resetScale();
                    showDecryptImg(filePath, password);

                    setTitle(filePath);
                    return;
                }
            }
        }

        /// <summary>
        /// Stops before the last index, so the last file has no successor and the call does nothing
        /// there.
        /// </summary>
        private void nextImage()
        {
            for (int i = 0; i < lstFile.Count - 1; i++)
            {
                if (filePath.Equals(lstFile[i].FullName))
                {
                    filePath = lstFile[i + 1].FullName;
                    resetScale();
                    showDecryptImg(filePath, password);

                    setTitle(filePath);
                    return;
                }
            }
        }

        private void imagePre_Click(object sender, RoutedEventArgs e)
        {
            preImage();
        }

        private void imageNext_Click(object sender, RoutedEventArgs e)
        {
            nextImage();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right || e.Key == Key.Down)
            {
                nextImage();
            }
            else if (e.Key == Key.Left || e.Key == Key.Up)
            {
                preImage();
            }

        }

        /// <summary>
        /// Assumes RenderTransform is a TransformGroup whose second child is a ScaleTransform.
        /// CloneCurrentValue gives a modifiable copy, and assigning it back applies the reset scale
        /// while leaving the other children unchanged.
        /// </summary>
        private void resetScale()
        {
            TransformGroup transformGroup = (image.RenderTransform as TransformGroup).CloneCurrentValue();
            if (transformGroup != null)
            {
                ScaleTransform scale = (transformGroup.Children[1] as ScaleTransform);
                scale.ScaleX = 1;
                scale.ScaleY = 1;

                image.RenderTransform = transformGroup;
            }
        }

        /// <summary>
        /// The position shown is 1-based; for example, index 0 of 3 gives "a.tif [1/3]".
        /// </summary>
        private void setTitle(string fullPath)
        {
            for (int i = 0; i < lstFile.Count; i++)
            {
                if (fullPath.Equals(lstFile[i].FullName))
                {
                    this.Title = lstFile[i].Name + " [" + (i + 1).ToString() + "/" + lstFile.Count.ToString() + "]";
                    return;
                }
            }
        }

        /// <summary>
        /// The pointer is mapped through the inverse transform into image coordinates and divided
        /// by the image size to get a relative zoom origin; a pointer at (200,150) on an
        /// untransformed 400x300 image gives origin (0.5,0.5). Each wheel event changes the scale
        /// magnitude by 0.05.
        /// </summary>
        private void image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Control c = sender as Control;
            Point mouse = e.GetPosition(c);

            if (e.Delta > 0)
            {
                var transformGroup = image.RenderTransform as TransformGroup;
                var matrix = transformGroup.Inverse.Transform(mouse);

                double xOrigin = matrix.X / image.ActualWidth;
                double yOrigin = matrix.Y / image.ActualHeight;

                TransformGroup tf = transformGroup.CloneCurrentValue();
                if (tf != null)
                {
                    ScaleTransform scale = (tf.Children[1] as ScaleTransform);

                    image.RenderTransformOrigin = new Point(xOrigin, yOrigin);

                    // Zoom in stops once the magnitude of ScaleX exceeds 2, so the largest scale
                    // is about 2.05. A negative ScaleX, meaning a mirrored image, keeps its sign
                    // while growing.
                    if (scale.ScaleX > 0 && scale.ScaleX <= 2)
                    {
                        scale.ScaleX += 0.05;
                        scale.ScaleY += 0.05;
                    }
                    else if (scale.ScaleX < 0 && scale.ScaleX >= -2)
                    {
                        scale.ScaleX -= 0.05;
                        scale.ScaleY += 0.05;
                    }

                    
                }
                image.RenderTransform = tf;
            }
            else
            {
                var transformGroup = image.RenderTransform as TransformGroup;
                var matrix = transformGroup.Inverse.Transform(mouse);

                double xOrigin = matrix.X / image.ActualWidth;
                double yOrigin = matrix.Y / image.ActualHeight;

                TransformGroup tf = transformGroup.CloneCurrentValue();
                if (tf != null)
                {
                    ScaleTransform scale = (tf.Children[1] as ScaleTransform);

                    image.RenderTransformOrigin = new Point(xOrigin, yOrigin);

                    // Zoom out stops below a magnitude of 0.2, so the smallest scale is about
                    // 0.15.
                    if (scale.ScaleX >= 0.2)
                    {
                        scale.ScaleX -= 0.05;
                        scale.ScaleY -= 0.05;
                    }
                    else if (scale.ScaleX <= -0.2)
                    {
                        scale.ScaleX += 0.05;
                        scale.ScaleY -= 0.05;
                    }

                }
                image.RenderTransform = tf;
            }
        }

        /// <summary>
        /// The encoder is chosen from the extension the user typed or picked, and it writes the
        /// already decrypted bitmap.
        /// </summary>
        private void imageSave_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog();
            saveDlg.Filter = "*.jpg|*.jpg|*.bmp|*.bmp|*.tif|*.tif";

            if ((bool)saveDlg.ShowDialog())
            {
                string filename = saveDlg.FileName;
                BitmapEncoder encoder = GetBitmapEncoder(filename);
                encoder.Frames.Add(BitmapFrame.Create(bmpDecrypted));
                using (FileStream stream = new FileStream(filename, FileMode.Create))
                {
                    encoder.Save(stream);
                }
            }
        }

        /// <summary>
        /// The comparison uses the lowercased extension; .png, .jpg and .bmp get their own
        /// encoders, and any other extension, including .tif and .jpeg, gets a TIFF encoder.
        /// </summary>
        private BitmapEncoder GetBitmapEncoder(string filePath)
        {
            string ext = System.IO.Path.GetExtension(filePath).ToLower();

            if (ext.Equals(".png"))
                return new PngBitmapEncoder();
            else if (ext.Equals(".jpg"))
                return new JpegBitmapEncoder();
            else if (ext.Equals(".bmp"))
                return new BmpBitmapEncoder();
            return new TiffBitmapEncoder();
        }
}
}
