/*
 * Lets the user pick one image or a folder of images, an output folder, a numeric password and a
 * mode, then encrypts or decrypts on a background thread, writing each result as a TIFF in the
 * output folder. buttonStart_Click checks the inputs and hands off to encrypt or decrypt. Those
 * pack the settings into a ThreadData and start ThreadImgProcess only when no earlier worker is
 * alive. The worker calls encryptDecryptFile for each image and routes every UI update through
 * Dispatcher.Invoke. Non-TIFF inputs are first converted to a shared tmp.tif in the working
 * directory, which is removed after each file and when the window closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using System.Windows.Forms;

namespace ImageEncrypt
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Carries the job settings into ThreadImgProcess as the single object argument of a
        /// ParameterizedThreadStart; as a struct it is boxed by Start and unboxed by the cast in
        /// the worker.
        /// </summary>
        public struct ThreadData
        {
            public string inputPath;
            public string outPath;
            public ulong password;
            public bool decrypt;
        }

        /// <summary>
        /// The current worker; its IsAlive state keeps a second Start click from launching a
        /// parallel job, and buttonCancel_Click aborts it.
        /// </summary>
        Thread threadImg;

        /// <summary>
        /// Starts with no mode selected, so buttonStart_Click refuses to run until the user picks
        /// encrypt or decrypt; then the language saved in the last session is applied.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            comboMethod.SelectedIndex = -1;
            progressbarPercent.Value = 0;
            progressbarPercent.Visibility = Visibility.Hidden;
            buttonCancel.IsEnabled = false;

            changeLanguage(Properties.Settings.Default.languageIndex);
        }

        /// <summary>
        /// Returns true for a non-free build; for a free build the market variant always returns
        /// false, and any other free build depends on Glb.checkVerificationCode. Only folder input
        /// is gated by this check.
        /// </summary>
        private bool checkFullVersion()
        {
            // Free Version
            if (Glb.isFreeVersion == false)
                return true;

            // Market Version
            if (Glb.isMarketVersion)
                return false;

            // check verification code
            return Glb.checkVerificationCode();

        }

        /// <summary>
        /// Index 0 selects English and 1 Chinese. Clearing MergedDictionaries before adding keeps
        /// exactly one language dictionary, so every later TryFindResource call resolves to the
        /// chosen language. The index is saved so the constructor restores it at the next launch.
        /// </summary>
        private void changeLanguage(int index)
        {
            // English
            string fileName = "";
            if (index == 0)
                fileName = @"Resources\EN.xaml";
            // Chinese
            else if (index == 1)
                fileName = @"Resources\CN.xaml";

            // Create a new Resource Dictionary for the language selected
            ResourceDictionary langRd = new ResourceDictionary();
            langRd.Source = new Uri(fileName, UriKind.Relative);

            System.Windows.Application.Current.Resources.MergedDictionaries.Clear();
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(langRd);

            Properties.Settings.Default.languageIndex = index;
            Properties.Settings.Default.Save();


        }

        private void buttonSelectFile_Click(object sender, RoutedEventArgs e)
        {
            string imageText = TryFindResource("image") as string;
            Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
            openDlg.Filter = imageText + "(*.bmp;*.jpg;*.png;*.tif)|*.bmp;*.jpg;*.png;*.tif;*.tiff";

            // ShowDialog returns a nullable bool that is true only when the user confirmed a file.
            if ((bool)openDlg.ShowDialog())
            {
                if (System.IO.File.Exists(openDlg.FileName))
                    textInputPath.Text = openDlg.FileName;
            }
        }

        private void buttonSelectFolder_Click(object sender, RoutedEventArgs e)
        {
            // Folder input, which processes a whole directory, is refused in the limited version;
            // answering Yes opens a web page before returning.
            if (!checkFullVersion())
            {
                if (System.Windows.MessageBox.Show(TryFindResource("msgGetFullVersion") as string, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    System.Diagnostics.Process.Start("https://www.microsoft.com/store/apps/9P7S7BHCGW9L");
                return;
            }

            System.Windows.Forms.FolderBrowserDialog folderDialog = new FolderBrowserDialog();

            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string filePath = folderDialog.SelectedPath.Trim();
                textInputPath.Text = filePath;
            }
        }

        private void buttonSelectOutPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new FolderBrowserDialog();

            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string filePath = folderDialog.SelectedPath.Trim();
                textOutPath.Text = filePath;
            }
        }

        /// <summary>
        /// Checks run in a fixed order (mode, input path, output path, password), and the first one
        /// that fails shows its message and stops the start.
        /// </summary>
        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            if (comboMethod.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show(TryFindResource("msgSelectMethod") as string);
                return;
            }

            if (textInputPath.Text.Length == 0)
            {
                System.Windows.MessageBox.Show(TryFindResource("msgSelectInputPath") as string);
                return;
            }

            if (textOutPath.Text.Length == 0)
            {
                System.Windows.MessageBox.Show(TryFindResource("msgSelectOutputPath") as string);
                return;
            }
            if (textPassword.Password.Length == 0)
            {
                System.Windows.MessageBox.Show(TryFindResource("msgNoPassword") as string);
                return;
            }

            // The input folder is the path itself, or the file's directory when the path names an
            // existing file. Outputs keep the input's base name with a .tif extension, so writing
            // into the same folder could overwrite source TIFFs; for example, input C:\img\a.tif
            // with output C:\img is refused.
            string inputDir = textInputPath.Text;
            var fileInfo = new FileInfo(textInputPath.Text);
            if (fileInfo.Exists)
                inputDir = fileInfo.Directory.ToString();
            if (inputDir.Equals(textOutPath.Text))
            {
                System.Windows.MessageBox.Show(TryFindResource("msgSelectOtherPath") as string);
                return;
            }


            progressbarPercent.Visibility = Visibility.Visible;

            // encrypt
            if (comboMethod.SelectedIndex == 0)
            {
                encrypt();
            }
            // decrypt
            else if (comboMethod.SelectedIndex == 1)
            {
                decrypt();
            }
        }

        /// <summary>
        /// Requires the confirmation box to match and the text to parse as a ulong; TryParse fails
        /// on values above 18446744073709551615, which then show the invalid-password message.
        /// </summary>
        private void encrypt()
        {
            if (!textPassword.Password.Equals(textPasswordCheck.Password))
            {
                System.Windows.MessageBox.Show(TryFindResource("msgPasswordNotMatch") as string);
                return;
            }

            ulong password = 0;
            if (!ulong.TryParse(textPassword.Password, out password))
            {
                System.Windows.MessageBox.Show(TryFindResource("msgInvalidPassword") as string);
                return;
            }

            ThreadData td = new ThreadData();
            td.inputPath = textInputPath.Text;
            td.password = password;
            td.outPath = textOutPath.Text;
            td.decrypt = false;

            // When a worker is still running, the request is silently dropped.
            if (threadImg == null || !threadImg.IsAlive)
            {
                threadImg = new Thread(new ParameterizedThreadStart(ThreadImgProcess));
                threadImg.Start(td);
                buttonCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Decrypt mode disables the confirmation box, so no match is checked here; an unparsable
        /// password leaves the value at 0.
        /// </summary>
        private void decrypt()
        {
            ulong password = 0;
            ulong.TryParse(textPassword.Password, out password);

            ThreadData td = new ThreadData();
            td.inputPath = textInputPath.Text;
            td.password = password;
            td.outPath = textOutPath.Text;
            td.decrypt = true;

            if (threadImg == null || !threadImg.IsAlive)
            {
                threadImg = new Thread(new ParameterizedThreadStart(ThreadImgProcess));
                threadImg.Start(td);
                buttonCancel.IsEnabled = true;
            }

        }

        /// <summary>
        /// A path naming an existing file processes only that file; any other path is treated as a
        /// directory whose images are processed in turn.
        /// </summary>
        private void ThreadImgProcess(object o)
        {
            ThreadData td = (ThreadData)o;
            string path = td.inputPath;
            string outPath = td.outPath;
            ulong password = td.password;
            bool decrypt = td.decrypt;

            FileInfo fileInfo = new FileInfo(path);

            if (fileInfo.Exists)
            {
                encryptDecryptFile(fileInfo.FullName, outPath, password, decrypt);
                // Finish
                this.Dispatcher.Invoke(new Action(() =>
                {
                    string msg = TryFindResource("msgProcessingImg") as string;
                    textStatus.Text = msg + " " + fileInfo.Name;
                }));
            }
            else
            {
                List<string> fileFilter = new List<string>();
                fileFilter.Add(".jpg");
                fileFilter.Add(".jpeg");
                fileFilter.Add(".bmp");
                fileFilter.Add(".png");
                fileFilter.Add(".tif");
                fileFilter.Add(".tiff");


                DirectoryInfo folder = new DirectoryInfo(path);
                IEnumerable<FileInfo> filesInDir = folder.EnumerateFiles();
                IEnumerable<FileInfo> fileImg = null;
                // Builds a lazy union with one Where per extension, so files come grouped by
                // extension in list order (all .jpg, then .jpeg and so on) instead of directory
                // order. A name like x.tiff does not end with .tif, so no file is counted twice.
                for (int i = 0; i < fileFilter.Count; i++)
                {
                    string filt = fileFilter[i];
                    IEnumerable<FileInfo> filesWithExt = filesInDir.Where(s => s.FullName.EndsWith(filt, StringComparison.OrdinalIgnoreCase));
                    if (fileImg == null)
                    {
                        fileImg = filesWithExt;
                    }
                    else
                    {
                        fileImg = fileImg.Concat(filesWithExt);
                    }
                }


                int count = 0;
                foreach (var file in fileImg)
                {
                    encryptDecryptFile(file.FullName, outPath, password, decrypt);

                    count++;
                    // Invoke is synchronous, so the lambda sees the current count; fileImg.Count()
                    // re-enumerates the lazy query each time. With integer division, file 3 of 8
                    // gives 3*100/8 = 37 percent.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        string msg = TryFindResource("msgProcessingImg") as string;
                        textStatus.Text = msg + " [" + count.ToString() + "/" + fileImg.Count().ToString() + "]：" + file.Name;
                        progressbarPercent.Value = count * 100 / fileImg.Count();
                    }));
                }
            }

            // Finish
            this.Dispatcher.Invoke(new Action(() =>
            {
                string msg = TryFindResource("msgProcessingCompleted") as string;
                textStatus.Text = msg;
                progressbarPercent.Value = 100;
                buttonCancel.IsEnabled = false;
            }));
        }

        /// <summary>
        /// Non-TIFF inputs are first re-saved as tmp.tif so the WPF TiffBitmapDecoder can read
        /// every format. The first frame is shown as the original, transformed with Glb.randomSwap
        /// or Glb.randomSwapReverseTif using the password, and written as a TIFF. The saved file is
        /// then read back for the processed preview. tmp.tif is a relative path, so it lives in the
        /// process's current directory.
        /// </summary>
        private void encryptDecryptFile(string filePath,
            string outPath, ulong password,  bool decrypt = false)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            string ext = fileInfo.Extension;
            if (ext.Equals(".tif", StringComparison.OrdinalIgnoreCase) == false && ext.Equals(".tiff", StringComparison.OrdinalIgnoreCase) == false)
            {
                System.Drawing.Image img = System.Drawing.Image.FromFile(filePath);
                img.Save("tmp.tif", System.Drawing.Imaging.ImageFormat.Tiff);
                // Disposing releases the lock that System.Drawing keeps on the source file for the
                // image's lifetime.
                img.Dispose();
                filePath = "tmp.tif";
            }

            Stream imageStreamSource = new FileStream(filePath, FileMode.Open,
                FileAccess.Read, FileShare.Read);
            TiffBitmapDecoder decoder = new TiffBitmapDecoder(imageStreamSource,
                     BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            BitmapSource bmp = decoder.Frames[0];
            // Freezing lets the bitmap decoded on this worker thread be used by the UI thread
            // inside the Dispatcher callback.
            bmp.Freeze();

            this.Dispatcher.Invoke(new Action(() =>
            {
                imageOrigin.Source = bmp;
            }));

            BitmapSource bmpProcessed = null;
            if (decrypt)
                bmpProcessed = Glb.randomSwapReverseTif(bmp, password);
            else
                bmpProcessed = Glb.randomSwap(bmp, password);

            string fileName = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name);
            // For example, photo.png with outPath D:\out becomes D:\out\photo.tif.
            string outFile = System.IO.Path.Combine(outPath, fileName + ".tif");
            TiffBitmapEncoder encoder = new
                TiffBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmpProcessed));
            using (var fileStream = new System.IO.FileStream(outFile, System.IO.FileMode.Create))
            {
                encoder.Save(fileStream);
            }

            // The preview is decoded from the written file, not from bmpProcessed, so it shows
            // exactly what the TIFF encoder stored.
            FileStream imageStreamSource2 = new FileStream(outFile, FileMode.Open,
                FileAccess.Read, FileShare.Read);
            TiffBitmapDecoder decoder2 = new TiffBitmapDecoder(imageStreamSource2,
                BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            BitmapSource bmpSaved = decoder2.Frames[0];
            bmpSaved.Freeze();
            this.Dispatcher.Invoke(new Action(() =>
              {
                  imageProcessed.Source = bmpSaved;
              }));

            Thread.Sleep(200);
            // The decoder stream may be holding tmp.tif open, so it is closed before the temporary
            // file is deleted.
            imageStreamSource.Close();
            imageStreamSource2.Close();
            FileInfo imgTmp = new FileInfo("tmp.tif");
            if (imgTmp.Exists)
                imgTmp.Delete();
        }

        /// <summary>
        /// The viewer uses its own password box, and an unparsable entry becomes 0. filePath and
        /// password are set before Show, so ViewEncrypt's Loaded handler sees them.
        /// </summary>
        private void buttonSelectViewFile_Click(object sender, RoutedEventArgs e)
        {
            ulong password = 0;
            ulong.TryParse(textViewPassword.Password, out password);


            Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
            string imageText = TryFindResource("image") as string;
            openDlg.Filter = imageText + "(*.tif)|*.tif";

            if ((bool)openDlg.ShowDialog())
            {
                if (System.IO.File.Exists(openDlg.FileName))
                {
                    ViewEncrypt viewEncrypt = new ViewEncrypt();
                    viewEncrypt.filePath = openDlg.FileName;
                    viewEncrypt.password = password;
                    viewEncrypt.Show();
                }
            }
        }

        /// <summary>
        /// Abort raises ThreadAbortException in the worker, so the worker's own completion update
        /// never runs; Join waits for the thread to end before the bar is set here.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            threadImg.Abort();
            threadImg.Join();
            progressbarPercent.Value = 100;
        }

        /// <summary>
        /// Rejects any typed text containing a non-digit, keeping the password numeric for
        /// ulong.TryParse.
        /// </summary>
        private void textPassword_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void textPasswordCheck_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Decrypt mode disables the confirmation box because decrypt does not compare it.
        /// </summary>
        private void comboMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboMethod.SelectedIndex == 1)
            {
                textPasswordCheck.IsEnabled = false;
            }
            else if (comboMethod.SelectedIndex == 0)
            {
                textPasswordCheck.IsEnabled = true;
            }
        }

        private void textInputPath_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Removes any tmp.tif left in the working directory by the last conversion.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            FileInfo imgTmp = new FileInfo("tmp.tif");
            if (imgTmp.Exists)
                imgTmp.Delete();
        }

        private void MenuLanguageEN_Click(object sender, RoutedEventArgs e)
        {
            changeLanguage(0);
        }

        private void MenuLanguageCN_Click(object sender, RoutedEventArgs e)
        {
            changeLanguage(1);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void menuInstructions_Click(object sender, RoutedEventArgs e)
        {
            string msg = TryFindResource("msgInstructions") as string;
            string title = TryFindResource("menuInstructions") as string;
            System.Windows.MessageBox.Show(msg, title);
        }

        private void menuAbout_Click(object sender, RoutedEventArgs e)
        {
            About aw = new About();
            aw.ShowDialog();
        }
    }
}
