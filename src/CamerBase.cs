/*
 * Acquires one image per run for a vision job and publishes it, with its size and centre, as
 * module outputs. The image comes from a connected camera, from a single image file, or from the
 * next file in a folder. CamerBasedll.ExeModule picks the source by imageSourceMode and wraps the
 * image in an HImageEX, marked Mono for byte images and Depth otherwise. It can run a matching
 * distortion-correction tool, records a CommonResult in its job's ResultsDic and may draw the
 * image in a window. In camera mode, frame copies can be batched in imageCache; once MaxQueue are
 * held, a thread-pool worker writes them as JPEG files from a static queue shared by every
 * instance. Operatetool serves the settings window: it picks a file or folder, fills the file list
 * and steps through it, previewing each image.
 */
using HalconDotNet;
using Kintai.VisionCore;
using QT.AlgorithmWindow;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using VisionControls.CtlBase;

namespace ZenviNo
{
    /// <summary>
    /// Instances are serialized with the job; fields marked NonSerialized come back without their
    /// initial values and are rebuilt by OnDeserializedMethod or at the start of ExeModule.
    /// </summary>
    [Serializable]
    [Category("模块列表")]
    [DisplayName("采集图像")]
    public class CamerBasedll : ToolBase
    {
        /// <summary>
        /// 触发源
        /// </summary>
        public string SourceString { get; set; }

        /// <summary>
        /// 注册图像
        /// </summary>
        public string m_RegImgName { get; set; }
        /// <summary>
        /// 是否启用数据保存到本地
        /// </summary>
        public bool Usumodeldata = false;
        /// <summary>
        /// 是否布匹方式打开
        /// </summary>
        public bool Copen3s = false;
        /// <summary>
        /// 相机曝光(模块参数)
        /// </summary>
        public double ExposureTime = 3000;
        /// <summary>
        /// 增益(模块参数)
        /// </summary>
        public double GainTime = 0;
        /// <summary>
        /// 相机曝光
        /// </summary>
        internal double c_ExposureTime = 3000;
        /// <summary>
        /// 增益
        /// </summary>
        internal double c_GainTime = 0;
        /// <summary>
        /// 图像名称
        /// </summary>
        private string _ImageName;

        /// 通用结果
        private CommonResult commonResult = new CommonResult();

        /// 工具结果集合
        private List<CommonResult> ResultsList = new List<CommonResult>();

        /// <summary>
        /// 图像
        /// </summary>
        [NonSerialized]
        private HImage image;

        /// <summary>
        /// 图像名称
        /// </summary>
        public string m_ImageName { get { return _ImageName; } set { _ImageName = value; } }

        /// <summary>
        /// 设备名称
        /// </summary>
        private string _Devicename;

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName
        {
            get => this._Devicename;
            set
            {
                // Setting the name looks the device up at once. FirstOrDefault gives null when no
                // device in CamerProject's list has this name. Unlike SearchCamer, this does not
                // copy the device exposure and gain into c_ExposureTime and c_GainTime.
                this._Devicename = value;
                this.m_AcqDevice = CamerProject.Instance.AcqDeviceList.FirstOrDefault(c => c.m_CamName == this._Devicename);
            }
        }

        internal string imagePath = Configuration.Systempath + @"\Config\Image\Image.jpg";
        //定义一个字符串字段，用于存储初始的图像路径。
        //使用 Configuration.Systempath 来定位图像文件的存放路径。
        //这个路径假设是程序运行目录下的 Config\Image 文件夹中的 Image.jpg。
        public string imageDirectoryPath = Configuration.Systempath + @"\Config\Image";
        //定义一个字符串字段，用于存储图像文件的目录路径。同样，它也是使用 Configuration.Systempath 来定位。
        public int currentImageIndex = 0;
        //当前视图中显示的图像的索引。用于跟踪用户查看图像文件列表时的位置。
        public string currentImageName = string.Empty;
        /// <summary>
        /// Name of the module whose tool is run after each image is taken when Distrocalibcheck is
        /// set. It is compared with ModuleParam.ModuleName of the tools in the job and is also
        /// stored on the output HImage.
        /// </summary>
        internal string Distorcalibmodel = string.Empty;

        /// <summary>
        /// 触发源
        /// </summary>
        private string _TriggerSource = string.Empty;

        /// <summary>
        /// Per-instance lock held while image files are read in the two file modes. Being
        /// NonSerialized, it is null after deserialization, so ExeModule creates it again before
        /// use.
        /// </summary>
        [NonSerialized]
        private object lockread = new object();
        /// <summary>
        /// 是否调用本地模型
        /// </summary>
        internal bool LoadFrom = true;
        /// <summary>
        /// 是否畸变矫正
        /// </summary>
        internal bool Distrocalibcheck = false;
        /// <summary>
        /// 文件集合
        /// </summary>
        public List<string> L_imageFiles = new List<string>();
        //表示当前解决方案所引用的图像文件列表。

        [NonSerialized]
        internal int cachedImageCount = 0;
        /// <summary>
        /// Job of this module as returned by GetJoeName, set in ExeModule and after
        /// deserialization; its ResultsDic receives this module's results under
        /// ModuleParam.ModuleName.
        /// </summary>
        [NonSerialized]
        internal Cthread unitCell;
        /// <summary>
        /// Copies of camera frames waiting for a full batch; EnqueueImageForSavingAsync adds to it
        /// and empties it once cachedImageCount reaches MaxQueue.
        /// </summary>
        [NonSerialized]
        internal List<HObject> imageCache = new List<HObject>();
        /// <summary>
        /// Prefix of saved file names, placed before the running index; a prefix P gives P0_0.jpg,
        /// P1_0.jpg and so on.
        /// </summary>
        internal string Beforimgstr = string.Empty;

        /// <summary>
        /// 队列
        /// </summary>
        [NonSerialized]
        private static ConcurrentQueue<ImageToSave> queue = new ConcurrentQueue<ImageToSave>();
        //  保存图片的开关
        internal bool SaveImage = false;
        /// <summary>
        /// 图像源
        /// </summary>
        public ImageSourceMode imageSourceMode = ImageSourceMode.照片;
        /// <summary>
        /// 采集设备（DeviceName 与 SearchCamer 赋值）
        /// </summary>
        [NonSerialized]
        internal AcqDevice m_AcqDevice;
        /// <summary>
        /// 采图方式（传给 CaptureImage）
        /// </summary>
        public bool AutoCamer = false;
        /// <summary>
        /// 布匹方式宽度缩放
        /// </summary>
        public double swidth = 1;
        /// <summary>
        /// 布匹方式高度缩放
        /// </summary>
        public double sheight = 1;
        /// <summary>
        /// 布匹方式深度图最小值
        /// </summary>
        public double s_min = 0;
        /// <summary>
        /// 布匹方式深度图最大值
        /// </summary>
        public double s_max = 255;
        /// <summary>
        /// 布匹方式 X 比例
        /// </summary>
        public double scaleX = 1;
        /// <summary>
        /// 布匹方式 Y 比例
        /// </summary>
        public double scaleY = 1;
        /// <summary>
        /// 布匹方式 Z 比例
        /// </summary>
        public double scaleZ = 1;
        /// <summary>
        /// 为 false 时，解决方案运行中在主图像窗口显示图像
        /// </summary>
        public bool Showimimage = false;
        /// <summary>
        /// 设置窗口的操作
        /// </summary>
        internal Operatetool operatetool = new Operatetool();
        #region 执行方法
        /// <summary>
        /// Finds the device whose m_CamName equals DeviceName and saves its current exposure and
        /// gain in c_ExposureTime and c_GainTime; ExeModule writes these back after a capture that
        /// used the module's own values. Every entry is checked, so with duplicate names the last
        /// match wins. With no match, m_AcqDevice and the saved values keep what they held before.
        /// </summary>
        public void SearchCamer()
        {
            foreach (var c in CamerProject.Instance.AcqDeviceList)
            {
                if (c.m_CamName == this.DeviceName)
                {
                    this.m_AcqDevice = c;

                    this.c_ExposureTime = this.m_AcqDevice.m_ExposeTime;
                    this.c_GainTime = this.m_AcqDevice.m_Gain;

                }

            }
        }
       

        /// <summary>
        /// 删除文件夹底下的文件
        /// </summary>
        /// <param name="path"></param>
        private void ClearDirectory(string path, int retryCount = 3, int delayMilliseconds = 100)
        {
            // Deletes every file and then every subfolder of path, leaving the folder itself in
            // place. A missing folder is only reported on the console and nothing is thrown.
            if (!Directory.Exists(path))
            {
                Console.WriteLine($"Specified directory does not exist: {path}");
                return;
            }

            var di = new DirectoryInfo(path);

            foreach (FileInfo file in di.GetFiles())
            {
                // Each file gets up to retryCount attempts. A lock (IOException) waits
                // delayMilliseconds and tries again, with no wait after the last attempt; a
                // missing permission ends the attempts for that file at once. With the defaults 3
                // and 100, a locked file costs about 200 ms before it is left in place and the
                // loop moves on.
                for (int i = 0; i < retryCount; i++)
                {
                    try
                    {
                        file.Delete();
                        break;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        Console.WriteLine($"No permission to delete file: {file.FullName}");
                        break;
                    }
                    catch (IOException)
                    {
                        // 文件被占用
                        Console.WriteLine($"File is being used by another process: {file.FullName}");
                        if (i < retryCount - 1)
                        {
                            Thread.Sleep(delayMilliseconds); // 等待后再进行下一次尝试
                        }
                    }
                }
            }

            foreach (DirectoryInfo dir in di.GetDirectories())
            {


                // Subfolders follow the same retry rule. Delete(true) removes their whole content,
                // and a folder that is already gone is reported and skipped.
                for (int i = 0; i < retryCount; i++)
                {
                    try
                    {
                        dir.Delete(true); // 递归删除子目录
                        break;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        Console.WriteLine($"No permission to delete directory: {dir.FullName}");
                        break;
                    }
                    catch (DirectoryNotFoundException)
                    {
                        Console.WriteLine($"Directory not found: {dir.FullName}");
                        break;
                    }
                    catch (IOException)
                    {
                        // 目录被占用
                        Console.WriteLine($"Directory is being used by another process: {dir.FullName}");
                        if (i < retryCount - 1)
                        {
                            Thread.Sleep(delayMilliseconds); // 等待后再进行下一次尝试
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 保存大图
        /// </summary>
        /// <param name="image"></param>
        private void EnqueueImageForSavingAsync(HObject image, string fileName)
        {

            // Caches a frame copy and turns the whole batch into save jobs only on every
            // MaxQueue-th call. Example with MaxQueue 5: calls one to four just cache and return.
            // The fifth empties imageSavePath, queues files numbered 0 to 4 and resets the count,
            // so the folder holds only the latest batch.
            imageCache.Add(image);
            cachedImageCount++;
            if (cachedImageCount < MaxQueue)
            {
                return;
            }

            try
            {
                // With the folder emptied before the batch is queued, the file count
                // CheckDirectory takes after the writes covers this batch. A failure here is
                // reported but does not stop the saving.
                ClearDirectory(imageSavePath);
            }
            catch (Exception)
            {
                UI_Out.M_instance.Output("清理文件夹失败！", Color.Red);


            }

            int i = 0;
            foreach (HObject img in imageCache)
            {

                // Each name is built from imageSavePath, Beforimgstr, the position in the batch
                // and _0.jpg. For example, prefix P in a batch of 3 gives P0_0.jpg, P1_0.jpg and
                // P2_0.jpg.
                fileName = imageSavePath + "\\" + Beforimgstr + i.ToString() + "_0.jpg";
                ImageToSave item = new ImageToSave();
                item.image = img;
                item.format = "jpg";
                item.fileName = fileName;
                queue.Enqueue(item);
                i++;
            }
            // 启动异步保存
            ThreadPool.QueueUserWorkItem(_ => SaveQueuedImages());
            // The worker is started before the count and cache are reset. The queued items hold
            // their own references to the images, so clearing the list does not remove them from
            // the queue.
            cachedImageCount = 0;
            imageCache.Clear();

        }

        /// <summary>
        /// Empties the static save queue, which also drops items queued by other instances, and
        /// discards the frames cached by this instance.
        /// </summary>
        public void ClearQueue()
        {
            while (queue.TryDequeue(out _)) ; // 使用循环，直到队列为空  
            if (imageCache.Count > 0)
            {
                imageCache.Clear();
            }
        }
        /// <summary>
        /// 检测文件数量
        /// </summary>
        /// <param name="path"></param>
        private static void CheckDirectory(string path)
        {
            // Reports lost images when the number of files directly in path differs from MaxQueue.
            // Subfolders are not counted, and a missing folder is only written to the console.
            if (!Directory.Exists(path))
            {
                Console.WriteLine($"Specified directory does not exist: {path}");
                return;
            }

            if (Directory.GetFiles(path).Length != MaxQueue)
            {
                UI_Out.M_instance.Output("丢图", Color.Red);
            }
        }
        /// <summary>
        /// Static save folder shared by every instance; the string equals the default
        /// imageDirectoryPath.
        /// </summary>
        internal static string imageSavePath = Configuration.Systempath + @"\Config\Image";

        /// <summary>
        /// Drains the shared queue on a pool thread. TryDequeue hands each item to only one caller,
        /// so two workers started by close batches never take the same item. Items with a missing
        /// field or an uninitialised image are skipped silently. The first write error ends the
        /// run, is reported and logged, and leaves the rest queued for the next worker.
        /// </summary>
        private static void SaveQueuedImages()
        {
            try
            {
                while (queue.Count > 0)
                {

                    bool dequeued = queue.TryDequeue(out ImageToSave result);
                    if (!dequeued)
                    {
                        return;
                    }
                    if (result.format != null && result.image != null && result.image.IsInitialized() && result.fileName != null)
                    {

                        HOperatorSet.WriteImage(result.image, result.format, 0, result.fileName);
                    }

                }
                CheckDirectory(imageSavePath);
            }
            catch (Exception ex)
            {


                UI_Out.M_instance.Output("保存失败", Color.Red);
                Log.SaveError(ex);
            }

        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public override bool ExeModule()
        {
            // Takes one image from the source chosen by imageSourceMode, builds the HImage output,
            // records results and may display the image. Each failure detected inside a branch
            // returns false after a red message. An exception outside the inner handlers is logged
            // and sets the run-status output to false. When no initialised image is left, the
            // image, size, centre and path outputs are skipped.
            try
            {
                //初始化

                if (image == null)
                    image = new HImage();//实例化图像
                // image and lockread are NonSerialized; these checks recreate them, and HImage,
                // whenever they are missing before first use.
                if (HImage == null)

                    HImage = new HImageEX();

                if (lockread == null)
                    lockread = new object();

                DelectOutput();
                //检查图像源
                switch (this.imageSourceMode)
                {
                    case ImageSourceMode.采集卡://采集卡

                        {
                            // The device is looked up again on every run, which also refreshes the
                            // saved exposure and gain that the finally block restores.
                            SearchCamer();
                            if (this.m_AcqDevice == null)
                            {
                                UI_Out.M_instance.OutputMsg("未连接相机", Color.Red);
                                return false;
                            }
                            if (this.m_AcqDevice.m_bConnected == false)
                            {
                                UI_Out.M_instance.OutputMsg("未连接相机", Color.Red);
                                return false;
                            }
                            // The module's own exposure and gain apply only for this capture. The
                            // device values saved by SearchCamer are put back below, also when the
                            // capture fails, so other modules sharing the camera keep their settings.
                            if (this.Usumodeldata)
                            {
                                this.m_AcqDevice.SetExposureTime(this.ExposureTime);
                                this.m_AcqDevice.SetGain(this.GainTime);
                            }
                            try
                            {
                                // Clearing the signal before triggering means WaitOne below is
                                // satisfied only by a signal set after this point, not by one left
                                // over from an earlier frame.
                                this.m_AcqDevice.eventWait.Reset();
                                if (this.m_AcqDevice.CaptureImage(AutoCamer) == false)//采图

                                {
                                    UI_Out.M_instance.OutputMsg("触发失败", Color.Red);
                                    return false;
                                }
                                // Waits at most 5 s for the device to signal a frame.
                                if (!this.m_AcqDevice.eventWait.WaitOne(5000))
                                {
                                    UI_Out.M_instance.OutputMsg("采图超时", Color.Red);
                                    return false;
                                }
                                this.image = this.m_AcqDevice.m_Image;
                                // Frames are cached for saving only when both SaveImage and
                                // Saveimg are set. The cached frame is a CopyImage copy, while
                                // HImage below gets a Clone rather than the device's m_Image
                                // reference itself.
                                if (this.SaveImage && Saveimg)
                                {
                                    HObject copy = image.CopyImage();//数据拷贝，用作数据保存

                                    EnqueueImageForSavingAsync(copy, imageSavePath);
                                }
                            }
                            finally
                            {
                                if (this.Usumodeldata)
                                {
                                    this.m_AcqDevice.SetExposureTime(this.c_ExposureTime);
                                    this.m_AcqDevice.SetGain(this.c_GainTime);
                                }
                            }
                            try
                            {
                                // An uninitialised frame leaves HImage null, and the run continues
                                // without image outputs.
                                if (image != null && image.IsInitialized())
                                {
                                    HImage = HImageEX.Instance(image.Clone());
                                    var type = image.GetImageType();

                                    // HALCON type byte is an 8-bit image, shown as Mono. Any other
                                    // type, such as real or uint2, is treated as a depth map and
                                    // takes its X, Y and Z scale from the device.
                                    if ((string)type == "byte")
                                    {
                                        this.HImage.Format = Format.Mono;
                                    }
                                    else
                                    {
                                        this.HImage.Format = Format.Depth;
                                        this.HImage.ScaleX = this.m_AcqDevice.ScaleX;
                                        this.HImage.ScaleY = this.m_AcqDevice.ScaleY;
                                        this.HImage.ScaleZ = this.m_AcqDevice.ScaleZ;
                                    }
                                    // The distortion tool is looked up in the job of the node
                                    // selected in the tool tree view, not through unitCell. Every
                                    // enabled tool whose module name equals Distorcalibmodel runs
                                    // once, in list order. With no node selected this throws, and
                                    // the branch returns false through the catch below.
                                    if (this.Distrocalibcheck)
                                    {
                                        this.HImage.Distorcalibmodel = this.Distorcalibmodel;
                                        var job = Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text);
                                        foreach (ToolBase tool in job.L_toolList)
                                        {
                                            if (tool.ModuleParam.ModuleName == this.Distorcalibmodel && tool.ModuleParam.IsUse)
                                            {

                                                tool.ExeModule();


                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    HImage = null;

                                }
                            }
                            catch (Exception ex)
                            {

                                Log.SaveError(ex);
                                UI_Out.M_instance.Output("图像拷贝失败！", Color.Red);
                                return false;

                            }


                            break;
                        }
                    case ImageSourceMode.照片://本地图片
                        {
                            // An empty imagePath ends the run with false, clearing the settings
                            // window's display when it is shown.
                            if (this.imagePath == string.Empty)
                            {

                                if (UI_CamerBase.Instance.Visible)

                                    UI_CamerBase.Instance.hWindow_Final1.ClearWindow();

                                return false;

                            }

                            try
                            {
                                // The lock covers the whole read and conversion, so two runs of
                                // this instance on different threads never read into the shared
                                // image at the same time.
                                lock (lockread)
                                {
                                    this.image.ReadImage(this.imagePath);

                                    try
                                    {

                                        if (image != null && image.IsInitialized())
                                        {
                                            if (Copen3s)
                                            {
                                                // A zero factor is replaced by 1, and the
                                                // replacement is kept in the field; other values
                                                // pass to ZoomImageFactor as set. Example: swidth
                                                // 0.5 and sheight 2 turn a 1000 x 800 image into 500
                                                // x 1600.
                                                if (swidth == 0)
                                                    swidth = 1;
                                                if (sheight == 0)
                                                    sheight = 1;
                                                image = image.ZoomImageFactor(swidth, sheight, "bilinear");

                                            }
                                            HImage = HImageEX.Instance(image.Clone());
                                            if (this.Distrocalibcheck)
                                            {
                                                this.HImage.Distorcalibmodel = this.Distorcalibmodel;
                                                var job = Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text);
                                                foreach (ToolBase tool in job.L_toolList)
                                                {
                                                    if (tool.ModuleParam.ModuleName == this.Distorcalibmodel && tool.ModuleParam.IsUse)
                                                    {

                                                        tool.ExeModule();


                                                    }
                                                }
                                            }
                                            // Unlike the camera branch, the depth range and scales
                                            // come from this module's fields and are set only when
                                            // Copen3s is on; otherwise they are not set here.
                                            var type = image.GetImageType();
                                            if ((string)type == "byte")
                                            {
                                                this.HImage.Format = Format.Mono;
                                            }
                                            else
                                            {
                                                this.HImage.Format = Format.Depth;

                                                if (Copen3s)
                                                {
                                                    this.HImage.S_min = this.s_min;
                                                    this.HImage.S_max = this.s_max;

                                                    this.HImage.ScaleX = this.scaleX;
                                                    this.HImage.ScaleY = this.scaleY;
                                                    this.HImage.ScaleZ = this.scaleZ;
                                                }

                                            }

                                        }
                                        else
                                        {
                                            HImage = null;

                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                        Log.SaveError(ex);
                                        UI_Out.M_instance.Output("图像拷贝失败！", Color.Red);
                                        return false;

                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                Log.SaveError(ex);
                                UI_Out.M_instance.OutputMsg("读取照片失败", Color.Red);
                                return false;
                            }
                            break;
                        }
                    case ImageSourceMode.照片路径:

                        {
                            // Only this branch checks that the settings window instance exists
                            // before using it.
                            if (this.imageDirectoryPath == string.Empty)
                            {
                                if (UI_CamerBase.Instance == null)
                                {

                                    UI_Out.M_instance.OutputMsg("未实例，需要重新配置参数", Color.Red);

                                    return false;
                                }
                                else if (UI_CamerBase.Instance.Visible)

                                    UI_CamerBase.Instance.hWindow_Final1.ClearWindow();

                                return false;

                            }

                            lock (lockread)
                            {
                                string[] fileNames;
                                try
                                {
                                    // Any failure to list the folder, such as a missing or
                                    // malformed path, is reported with a fixed message and ends
                                    // the run.
                                    fileNames = Directory.GetFiles(this.imageDirectoryPath);
                                }
                                catch
                                {
                                    UI_Out.M_instance.OutputMsg("路径不合法（错误代码：10106）", Color.Red);
                                    return false;
                                }
                                // The list is rebuilt from disk on every run, so files added or
                                // removed between runs are picked up. Only the ten listed
                                // extension spellings count, so names ending in .Jpg or .jpeg are
                                // skipped.
                                this.L_imageFiles.Clear();
                                for (int i = 0; i < fileNames.Length; i++)
                                {
                                    FileInfo fileInfo = new FileInfo(fileNames[i]);
                                    if (fileInfo.Extension == @".jpg" || fileInfo.Extension == @".bmp" ||
                                        fileInfo.Extension == @".png" || fileInfo.Extension == @".tif" ||
                                        fileInfo.Extension == @".tiff" || fileInfo.Extension == @".JPG" ||
                                        fileInfo.Extension == @".BMP" || fileInfo.Extension == @".PNG" ||
                                        fileInfo.Extension == @".TIF" || fileInfo.Extension == @".TIFF")
                                        this.L_imageFiles.Add(fileNames[i]);
                                }
                                // The index moves on before reading, so each run takes the next
                                // file and wraps to the first. Example with three files: index 2
                                // becomes 3, past the last index 2, so file 0 is read. Right after
                                // SelectImageDirectory sets the index to 0, the first run reads
                                // file 1. With an empty list the index ends at 0 before the run
                                // returns false.
                                this.currentImageIndex++;
                                if (this.currentImageIndex > this.L_imageFiles.Count - 1)
                                    this.currentImageIndex = 0;
                                if (this.L_imageFiles.Count == 0)
                                {
                                    UI_Out.M_instance.OutputMsg("图像路径下无有效图像文件", Color.Red);
                                    return false;
                                }
                                try
                                {
                                    this.image.ReadImage(this.L_imageFiles[this.currentImageIndex]);
                                    try
                                    {
                                        if (image != null && image.IsInitialized())
                                        {
                                            // As in the single-file branch, a zero factor is
                                            // treated as 1.
                                            if (Copen3s)
                                            {
                                                if (swidth == 0)
                                                    swidth = 1;
                                                if (sheight == 0)
                                                    sheight = 1;
                                                image = image.ZoomImageFactor(swidth, sheight, "bilinear");
                                            }
                                            HImage = HImageEX.Instance(image.Clone());
                                            if (this.Distrocalibcheck)
                                            {
                                                this.HImage.Distorcalibmodel = this.Distorcalibmodel;
                                                var job = Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text);
                                                foreach (ToolBase tool in job.L_toolList)
                                                {
                                                    if (tool.ModuleParam.ModuleName == this.Distorcalibmodel && tool.ModuleParam.IsUse)
                                                    {

                                                        tool.ExeModule();


                                                    }
                                                }
                                            }
                                            var type = image.GetImageType();
                                            if ((string)type == "byte")
                                            {
                                                this.HImage.Format = Format.Mono;
                                            }
                                            else
                                            {
                                                this.HImage.Format = Format.Depth;
                                                if (Copen3s)
                                                {
                                                    this.HImage.S_min = this.s_min;
                                                    this.HImage.S_max = this.s_max;

                                                    this.HImage.ScaleX = this.scaleX;
                                                    this.HImage.ScaleY = this.scaleY;
                                                    this.HImage.ScaleZ = this.scaleZ;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            HImage = null;

                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                        Log.SaveError(ex);
                                        UI_Out.M_instance.Output("图像拷贝失败！", Color.Red);
                                        return false;

                                    }


                                }
                                catch
                                {
                                    UI_Out.M_instance.OutputMsg("读取照片失败", Color.Red);

                                    return false;
                                }

                                // The name is recorded only after a successful read, so after a
                                // failure it still names the earlier file.
                                this.currentImageName = Path.GetFileName(this.L_imageFiles[this.currentImageIndex]);

                            }
                            break;
                        }
                }
                //添加结果集
                #region  添加工具结果集
                this.unitCell = this.GetJoeName();
                // The same ResultsList object is reused across runs: it is emptied here and
                // registered under ModuleParam.ModuleName only when that key is new. Later, after
                // the result is added, the key is assigned again.
                if (ResultsList == null)
                    ResultsList = new List<CommonResult>();
                if (ResultsList.Count > 0)
                    ResultsList.Clear();
                if (unitCell.ResultsDic == null)
                    unitCell.ResultsDic = new Dictionary<string, List<CommonResult>>();

                if (!unitCell.ResultsDic.ContainsKey(ModuleParam.ModuleName))
                {
                    unitCell.ResultsDic.Add(ModuleParam.ModuleName, ResultsList);
                }
                #endregion
                // The image is shown in the settings window when it is open and this module
                // belongs to the job selected in the tree view. Otherwise it goes to the main
                // image window only while Solution.starfrom is set and both Showimimage and
                // Operatoolrun are false.
                if (UI_CamerBase.Instance.Visible)
                {
                    if (this.unitCell.jobName == Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text).jobName)
                    {

                        UI_CamerBase.Instance.hWindow_Final1.HobjectToHimage(HImage);

                    }
                }
                else
                {

                    if (Solution.starfrom)
                    {

                        if (!this.Showimimage)
                        {

                            if (!Operatoolrun)
                            {
                                GetImageWindowControl().hwc_imageWindow.HobjectToHimage(HImage);

                            }
                        }
                    }
                }
                if (this.image != null && this.image.IsInitialized())
                {
                    // HALCON returns width first and height second. The centre row is half the
                    // height and the centre column half the width, by integer division. Example:
                    // a 1280 x 1024 image gives row 512 and column 640, and an odd width of 1281
                    // also gives 640.
                    image.GetImageSize(out var width, out var height);
                    // commonResult is one object kept across runs, so each run overwrites its
                    // values; the list holds that single object.
                    if (commonResult == null) commonResult = new CommonResult();
                    commonResult.ProjectId = ModuleParam.ProjectID;
                    commonResult.Tooltype = ModuleParam.tooltype;
                    //初始化位置
                    commonResult.Image_piX = width / 2;
                    commonResult.Image_piY = height / 2;
                    ResultsList.Add(commonResult);
                    unitCell.ResultsDic[ModuleParam.ModuleName] = ResultsList;
                    //添加图像输出
                    AddOutPutParam("图像", DataType.图像.ToString(), HImage);
                    //添加图像宽度输出
                    AddOutPutParam("图像宽度", DataType.整数.ToString(), width);
                    //添加图像高度输出
                    AddOutPutParam("图像高度", DataType.整数.ToString(), height);
                    //添加中心行坐标
                    AddOutPutParam("图像中心行坐标", DataType.小数.ToString(), height / 2);
                    //添加中心列坐标
                    AddOutPutParam("图像中心列坐标", DataType.小数.ToString(), width / 2);
                    // The path output is the whole L_imageFiles list, not the current file. In the
                    // camera and single-file modes it holds whatever the last folder listing put
                    // there.
                    AddOutPutParam("图像路径", DataType.文件路径.ToString(), L_imageFiles);
                }

                // Also reached when the chosen branch produced no initialised image; then this
                // status output is the only one added.
                AddOutPutParam("模块运行状态", DataType.布尔.ToString(), true);
                return true;
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
                AddOutPutParam("模块运行状态", DataType.布尔.ToString(), false);

                return false;

            }
        }

        /// <summary>
        /// 反序列化初始化
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // The save queue is static, so replacing it here also drops any images other instances
            // had queued but not yet written. imageCache and the count start empty, and unitCell
            // is found again, because NonSerialized fields do not survive serialization.
            queue = new ConcurrentQueue<ImageToSave>();
            imageCache = new List<HObject>();
            cachedImageCount = 0;
            this.unitCell = this.GetJoeName();

        }
        #endregion
    }

    /// <summary>
    /// 图像源
    /// </summary>
    public enum ImageSourceMode { 采集卡, 照片, 照片路径 }

    /// <summary>
    /// 待保存的图像
    /// </summary>
    public class ImageToSave
    {
        /// <summary>
        /// SaveQueuedImages writes an item only when all three fields are set and the image is
        /// initialised. format goes to HALCON WriteImage, and fileName is the full target path.
        /// </summary>
        public HObject image;
        public string format;
        public string fileName;
    }

    /// <summary>
    /// Click handlers of the settings window. Each takes the CamerBasedll it edits, changes its
    /// paths, file list or index, and previews in UI_CamerBase.Instance. Errors are logged or
    /// ignored and are not passed on to the caller.
    /// </summary>
    [Serializable()]
    public class Operatetool
    {
        public List<string> L_imageFiles = new List<string>();

        #region 单击事件
        /// <summary>
        /// imagePath and the text box are set as soon as a file is chosen, before reading, so a
        /// file HALCON cannot read stays selected while the preview is left unchanged. The gray
        /// conversion affects three-channel images and this preview only; ExeModule reads the file
        /// without it.
        /// </summary>
        internal void SelectImagePath(CamerBasedll camerbased)
        {
            try
            {
                HImageEX hImageEX;
                OpenFileDialog OpenImageDialog = new OpenFileDialog();
                OpenImageDialog.Title = "请选择图像文件路径";
                OpenImageDialog.Filter = "图像文件(*.*)|*.*|图像文件(*.png)|*.png|图像文件(*.jpg)|*.jpg|图像文件(*.tif)|*.tif|图像文件(*.tiff)|*.tiff";
                if (OpenImageDialog.ShowDialog() == DialogResult.OK)
                {
                    camerbased.imagePath = OpenImageDialog.FileName;
                    UI_CamerBase.Instance.tbx_imagePath.Text = OpenImageDialog.FileName;
                    HObject OContent;
                    try
                    {
                        HOperatorSet.ReadImage(out OContent, OpenImageDialog.FileName);
                        if (RGBToGray)
                        {
                            HOperatorSet.CountChannels(OContent, out HTuple Channel);
                            if (Channel == 3)
                                HOperatorSet.Rgb1ToGray(OContent, out OContent);
                        }
                        hImageEX = HImageEX.Instance(OContent.Clone());
                        HOperatorSet.GetImageType(OContent, out HTuple type);
                        if ((string)type == "byte")
                        {
                            hImageEX.Format = Format.Mono;
                        }
                        else
                        {
                            hImageEX.Format = Format.Depth;
                        }
                    }
                    catch
                    {
                        return;
                    }
                    UI_CamerBase.Instance.hWindow_Final1.HobjectToHimage(hImageEX);

                }
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
                return;
            }
        }

        internal void SelectImageDirectory(CamerBasedll camerbased)
        {
            try
            {
                FolderBrowserDialog ImageDirectoryDialog = new FolderBrowserDialog();
                // The dialog opens at the current folder when that folder still exists.
                if (Directory.Exists(camerbased.imageDirectoryPath)) ImageDirectoryDialog.SelectedPath = camerbased.imageDirectoryPath;
                ImageDirectoryDialog.Description = "请选择图像文件夹路径";
                if (ImageDirectoryDialog.ShowDialog() == DialogResult.OK)
                {
                    camerbased.imageDirectoryPath = ImageDirectoryDialog.SelectedPath;
                    UI_CamerBase.Instance.tbx_imageDirectoryPath.Text = ImageDirectoryDialog.SelectedPath;
                    // A null list is replaced by a new one; otherwise the existing list is emptied
                    // and refilled with the same extension rule as ExeModule.
                    if (camerbased.L_imageFiles != null)
                        camerbased.L_imageFiles.Clear();
                    else camerbased.L_imageFiles = new List<string>();
                    string[] fileNames = Directory.GetFiles(ImageDirectoryDialog.SelectedPath);
                    for (int i = 0; i < fileNames.Length; i++)
                    {
                        FileInfo fileInfo = new FileInfo(fileNames[i]);
                        if (fileInfo.Extension == @".jpg" || fileInfo.Extension == @".bmp" || fileInfo.Extension == @".png" ||
                            fileInfo.Extension == @".tif" || fileInfo.Extension == @".tiff" || fileInfo.Extension == @".JPG" ||
                            fileInfo.Extension == @".BMP" || fileInfo.Extension == @".PNG" || fileInfo.Extension == @".TIF" || fileInfo.Extension == @".TIFF")
                            camerbased.L_imageFiles.Add(fileNames[i]);
                    }
                    // Only the first file is previewed, and the index is set to 0 only after it
                    // reads. The next ExeModule run steps first, so it reads the second file. A
                    // failed read returns before the index, the name label and the count label are
                    // updated.
                    if (camerbased.L_imageFiles.Count > 0)
                    {
                        HImage image = new HImage();
                        HImageEX hImageEX;
                        try
                        {
                            image.ReadImage(camerbased.L_imageFiles[0]);
                            if (RGBToGray)
                            {
                                var Channel = image.CountChannels();
                                if (Channel == 3)
                                    image = image.Rgb1ToGray();
                            }
                            hImageEX = HImageEX.Instance(image.Clone());
                            HOperatorSet.GetImageType(image, out HTuple type);
                            if ((string)type == "byte")
                            {
                                hImageEX.Format = Format.Mono;
                            }
                            else
                            {
                                hImageEX.Format = Format.Depth;
                            }
                        }
                        catch
                        {
                            return;
                        }
                        camerbased.currentImageIndex = 0;
                        camerbased.currentImageName = Path.GetFileName(camerbased.L_imageFiles[0]);
                        UI_CamerBase.Instance.lbl_imageName.Text = camerbased.currentImageName;
                        UI_CamerBase.Instance.hWindow_Final1.HobjectToHimage(hImageEX);
                    }
                    // The count label is updated even when no file matched, showing 0.
                    UI_CamerBase.Instance.lbl_imageNum.Text = camerbased.L_imageFiles.Count.ToString() + "张";
                }
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
                return;
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="camerbased"></param>
        public void NextImage(CamerBasedll camerbased)
        {
            // Steps to the next file with wrap-around and previews it. The index changes before
            // reading, so after a failed read it points at the file that failed while the labels
            // and display still show the previous one. Example with four files: index 3 goes to 0.
            // An empty list makes the read throw, and the inner catch returns silently.
            try
            {
                HObject OContent;
                camerbased.currentImageIndex += 1;
                if (camerbased.currentImageIndex > camerbased.L_imageFiles.Count - 1)
                {
                    camerbased.currentImageIndex = 0;
                }
                HImageEX hImageEX;
                try
                {
                    HOperatorSet.ReadImage(out OContent, camerbased.L_imageFiles[camerbased.currentImageIndex]);
                    if (RGBToGray)
                    {
                        HOperatorSet.CountChannels(OContent, out HTuple Channel);
                        if (Channel == 3)
                            HOperatorSet.Rgb1ToGray(OContent, out OContent);
                    }
                    hImageEX = HImageEX.Instance(OContent.Clone());
                    HOperatorSet.GetImageType(OContent, out HTuple type);
                    if ((string)type == "byte")
                    {
                        hImageEX.Format = Format.Mono;
                    }
                    else
                    {
                        hImageEX.Format = Format.Depth;
                    }
                }
                catch
                {
                    return;
                }
                camerbased.currentImageName = Path.GetFileName(camerbased.L_imageFiles[camerbased.currentImageIndex]);
                UI_CamerBase.Instance.lbl_imageName.Text = camerbased.currentImageName;
                UI_CamerBase.Instance.lbl_imageNum.Text = camerbased.L_imageFiles.Count.ToString() + "张";
                UI_CamerBase.Instance.hWindow_Final1.HobjectToHimage(hImageEX);

            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
                return;
            }
        }
        /// <summary>
        /// 上一页
        /// </summary>
        /// <param name="camerbased"></param>
        public void PreviousImage(CamerBasedll camerbased)
        {
            // Mirrors NextImage: index 0 wraps to the last file, so with four files 0 becomes 3.
            // With an empty list the index becomes -1, and the failing read ends in the silent
            // return.
            try
            {
                HObject OContent;
                camerbased.currentImageIndex -= 1;
                if (camerbased.currentImageIndex < 0) camerbased.currentImageIndex = camerbased.L_imageFiles.Count - 1;
                HImageEX hImageEX;
                try
                {
                    HOperatorSet.ReadImage(out OContent, camerbased.L_imageFiles[camerbased.currentImageIndex]);
                    if (RGBToGray)
                    {
                        HOperatorSet.CountChannels(OContent, out HTuple Channel);
                        if (Channel == 3)
                            HOperatorSet.Rgb1ToGray(OContent, out OContent);
                    }

                    hImageEX = HImageEX.Instance(OContent.Clone());
                    HOperatorSet.GetImageType(OContent, out HTuple type);
                    if ((string)type == "byte")
                    {
                        hImageEX.Format = Format.Mono;
                    }
                    else
                    {
                        hImageEX.Format = Format.Depth;
                    }
                }
                catch
                {
                    return;
                }
                camerbased.currentImageName = Path.GetFileName(camerbased.L_imageFiles[camerbased.currentImageIndex]);
                UI_CamerBase.Instance.lbl_imageName.Text = camerbased.currentImageName;
                UI_CamerBase.Instance.lbl_imageNum.Text = camerbased.L_imageFiles.Count.ToString() + "张";
                UI_CamerBase.Instance.hWindow_Final1.HobjectToHimage(hImageEX);

            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
                return;
            }
        }


        #endregion
      

        /// <summary>
        /// Used only by the previews in SelectImagePath, SelectImageDirectory, NextImage and
        /// PreviousImage. Three-channel images become one gray channel; other channel counts are
        /// shown as they are.
        /// </summary>
        public bool RGBToGray = false;//是否将RGB图像转换为灰度图像  
    }
}
