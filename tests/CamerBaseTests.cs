/*
 * xUnit tests drive one image-acquisition module through a single registered job. They check what
 * it publishes when it reads a single file, steps through a folder of images, or grabs from a
 * camera entry in the shared device list. xUnit builds a new instance for each test, so the
 * constructor rebuilds the state every time: it clears the static job and device lists, puts the
 * module first in a fresh job and captures console output so tests can look for logged messages.
 * Runs always go through the job's first tool slot, and results are read back from the module's
 * outputs by name. Dispose puts the console back and deletes the temporary image folder.
 */
using HalconDotNet;
using Kintai.VisionCore;
using QT.AlgorithmWindow;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Xunit;
using ZenviNo;

public class CamerBaseTests : IDisposable
{
    /// <summary>
    /// The real console writer is kept so Dispose can restore it after output has been redirected
    /// into the StringWriter below.
    /// </summary>
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();
    /// <summary>
    /// A random folder under the temp path, so image files from one test never show up in another
    /// test's folder scan.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly CamerBasedll module = new CamerBasedll();
    private readonly Cthread job = new Cthread { jobName = "流程1" };

    /// <summary>The program's part: the module in a job, the job registered, the settings window created.</summary>
    public CamerBaseTests()
    {
        Directory.CreateDirectory(folder);
        Console.SetOut(output);
        // The job and device lists are static and outlive a single test, so they are emptied
        // before this test's job is added.
        Cthread.L_jobList.Clear();
        CamerProject.Instance.AcqDeviceList.Clear();
        module.ModuleParam.ModuleName = "采集图像";
        job.L_toolList.Add(module);
        Cthread.L_jobList.Add(job);
        // The window is only constructed here; the browsing test later reads it back through
        // UI_CamerBase.Instance to check its labels.
        new UI_CamerBase(module);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // The delete is recursive, so any files a test wrote into the folder go with it.
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Writes a uniformly gray PNG of the given pixel size into the temp folder and returns its
    /// full path, so tests can predict the published width and height.
    /// </summary>
    private string WriteImage(string name, int width, int height)
    {
        string path = Path.Combine(folder, name);
        using (var bitmap = new Bitmap(width, height))
        {
            using (var graphics = Graphics.FromImage(bitmap)) graphics.Clear(Color.Gray);
            using (var stream = File.Create(path)) bitmap.Save(stream, ImageFormat.Png);
        }
        return path;
    }

    /// <summary>
    /// Last is used so that, if several outputs share a name, the newest entry is the one compared.
    /// </summary>
    private object Output(string name) => module.L_outputs.Last(o => o.Name == name).Value;

    /// <summary>
    /// Runs whatever tool sits in slot 0, not the module field, which is why the saved-module test
    /// can swap in a deserialized copy.
    /// </summary>
    private bool Run() => job.L_toolList[0].ExeModule();

    /// <summary>
    /// Registers an 8×6 camera entry under the module's device name and switches the module to
    /// camera capture. The flag lets a test start with the camera disconnected.
    /// </summary>
    private AcqDevice AddCamera(bool connected = true)
    {
        var device = new AcqDevice { m_CamName = "相机1", m_bConnected = connected, Width = 8, Height = 6 };
        CamerProject.Instance.AcqDeviceList.Add(device);
        module.imageSourceMode = ImageSourceMode.采集卡;
        module.DeviceName = "相机1";
        return device;
    }

    [Fact]
    public void FileRun_PublishesSizeAndCentre()
    {
        module.imagePath = WriteImage("a.png", 6, 4);

        Assert.True(Run());
        Assert.Equal(true, Output("模块运行状态"));
        Assert.Equal(6, Output("图像宽度"));
        Assert.Equal(4, Output("图像高度"));
        // The centre is half of each dimension: 4 / 2 = 2 for the row and 6 / 2 = 3 for the
        // column.
        Assert.Equal(2, Output("图像中心行坐标"));
        Assert.Equal(3, Output("图像中心列坐标"));
    }

    [Fact]
    public void FileRun_FailsOnEmptyPathAndUnreadableFile()
    {
        module.imagePath = string.Empty;
        Assert.False(Run());

        module.imagePath = Path.Combine(folder, "missing.png");
        Assert.False(Run());
        Assert.Contains("读取照片失败", output.ToString());
    }

    [Fact]
    public void FolderRun_AdvancesAndWraps()
    {
        var widths = new Dictionary<string, int> { ["a.png"] = 2, ["b.png"] = 3, ["c.jpg"] = 5 };
        foreach (var w in widths) WriteImage(w.Key, w.Value, 4);
        // The text file is there to show that non-image files are skipped: the count check below
        // expects only the three images.
        File.WriteAllText(Path.Combine(folder, "d.txt"), "not an image");
        module.imageSourceMode = ImageSourceMode.照片路径;
        module.imageDirectoryPath = folder;

        // The first run after pointing at the folder lands on index 1, then 2, then wraps to 0.
        // Each published width must match the file the module names as current.
        foreach (int index in new[] { 1, 2, 0 })
        {
            Assert.True(Run());
            Assert.Equal(index, module.currentImageIndex);
            Assert.Equal(widths[module.currentImageName], Output("图像宽度"));
        }
        Assert.Equal(3, module.L_imageFiles.Count);
    }

    [Fact]
    public void FolderRun_FailsWithoutImagesOrFolder()
    {
        File.WriteAllText(Path.Combine(folder, "d.txt"), "not an image");
        module.imageSourceMode = ImageSourceMode.照片路径;
        module.imageDirectoryPath = folder;
        Assert.False(Run());
        Assert.Contains("图像路径下无有效图像文件", output.ToString());

        module.imageDirectoryPath = Path.Combine(folder, "missing");
        Assert.False(Run());
        // The second failure comes from a folder that does not exist, and its message carries the
        // error code shown.
        Assert.Contains("路径不合法（错误代码：10106）", output.ToString());
    }

    [Fact]
    public void FolderRun_FabricZoomTreatsZeroAsOne()
    {
        WriteImage("a.png", 6, 4);
        module.imageSourceMode = ImageSourceMode.照片路径;
        module.imageDirectoryPath = folder;
        module.Copen3s = true;
        // With zoom on, width 6 × 0.5 gives 3. A height factor of 0 is treated as 1, so the height
        // stays 4.
        module.swidth = 0.5;
        module.sheight = 0;

        Assert.True(Run());
        Assert.Equal(3, Output("图像宽度"));
        Assert.Equal(4, Output("图像高度"));
        Assert.DoesNotContain("图像拷贝失败", output.ToString());
    }

    private class CalibTool : ToolBase
    {
        public int runs;
        /// <summary>
        /// Counts every call and always reports success, so the test can see exactly which tools
        /// were run.
        /// </summary>
        public override bool ExeModule() => ++runs > 0;
    }

    [Fact]
    public void Distortion_RunsEnabledToolsOfThatNameInSelectedJob()
    {
        var calib = new CalibTool();
        var disabled = new CalibTool();
        var other = new CalibTool();
        calib.ModuleParam.ModuleName = disabled.ModuleParam.ModuleName = "畸变矫正1";
        disabled.ModuleParam.IsUse = false;
        other.ModuleParam.ModuleName = "其他";
        job.L_toolList.AddRange(new ToolBase[] { calib, disabled, other });
        UI_Tool.M_instance.jobView.Nodes.Clear();
        UI_Tool.M_instance.jobView.SelectedNode = UI_Tool.M_instance.jobView.Nodes.Add("流程1");
        module.imagePath = WriteImage("a.png", 6, 4);
        module.Distrocalibcheck = true;
        module.Distorcalibmodel = "畸变矫正1";

        Assert.True(Run());
        // Only the enabled tool whose name matches the selected model runs once. The disabled tool
        // with the same name and the tool with another name stay at zero.
        Assert.Equal(new[] { 1, 0, 0 }, new[] { calib.runs, disabled.runs, other.runs });
        Assert.Equal("畸变矫正1", module.HImage.Distorcalibmodel);
    }

    [Fact]
    public void SavedModule_GoesOnFromItsIndex()
    {
        var widths = new Dictionary<string, int> { ["a.png"] = 2, ["b.png"] = 3, ["c.png"] = 5 };
        foreach (var w in widths) WriteImage(w.Key, w.Value, 4);
        module.imageSourceMode = ImageSourceMode.照片路径;
        module.imageDirectoryPath = folder;
        Assert.True(Run());

        // A BinaryFormatter round trip of the module after one folder run; the copy must carry the
        // current index with it.
        var stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, module);
        stream.Position = 0;
        var loaded = (CamerBasedll)new BinaryFormatter().Deserialize(stream);
        job.L_toolList[0] = loaded;

        Assert.True(Run());
        // The copy goes on from index 1 to 2 rather than restarting the folder scan.
        Assert.Equal(2, loaded.currentImageIndex);
        Assert.Equal(widths[loaded.currentImageName], loaded.L_outputs.Last(o => o.Name == "图像宽度").Value);
    }

    [Fact]
    public void Browsing_WrapsAtBothEndsAndUpdatesLabels()
    {
        module.L_imageFiles = new List<string> { WriteImage("a.png", 2, 2), WriteImage("b.png", 2, 2), WriteImage("c.png", 2, 2) };
        var window = UI_CamerBase.Instance;

        // From the first image, going back wraps to the last (index 2), and the labels show that
        // file's name and the count of three.
        module.operatetool.PreviousImage(module);
        Assert.Equal(2, module.currentImageIndex);
        Assert.Equal("c.png", window.lbl_imageName.Text);
        Assert.Equal("3张", window.lbl_imageNum.Text);

        // Going forward from the last image wraps back to index 0.
        module.operatetool.NextImage(module);
        Assert.Equal(0, module.currentImageIndex);
        Assert.Equal("a.png", window.lbl_imageName.Text);
    }

    [Fact]
    public void CameraRun_PublishesFrameAndResult()
    {
        var device = AddCamera();

        Assert.True(Run());
        Assert.Equal(8, Output("图像宽度"));
        Assert.Equal(6, Output("图像高度"));
        var result = job.ResultsDic["采集图像"].Single();
        // The published centre is half the 8×6 frame: 4.0 and 3.0.
        Assert.Equal(new[] { 4.0, 3.0 }, new[] { result.Image_piX, result.Image_piY });
        Assert.Equal(Format.Mono, module.HImage.Format);

        // Marking the device as 3D switches the produced image to depth format and carries the
        // device's Z scale along.
        device.Is3D = true;
        device.ScaleZ = 0.5;
        Assert.True(Run());
        Assert.Equal(Format.Depth, module.HImage.Format);
        Assert.Equal(0.5, module.HImage.ScaleZ);
    }

    [Fact]
    public void CameraRun_AppliesModuleExposureAndGainThenRestoresDevice()
    {
        var device = AddCamera();
        module.Usumodeldata = true;
        module.ExposureTime = 2000;
        // 20·log10(2), about 6.02, is the decibel value of an amplitude factor of two.
        module.GainTime = 20 * Math.Log10(2);

        Assert.True(Run());
        string path = Path.Combine(folder, "frame.png");
        HOperatorSet.WriteImage(module.HImage, "png", 0, path);
        using (var stream = File.OpenRead(path))
        using (var frame = new Bitmap(stream))
            Assert.Equal(100, frame.GetPixel(0, 0).R);
        // After the run the device again holds its own 3000 exposure and 0 gain, not the module's
        // 2000 and 6.02.
        Assert.Equal(new[] { 3000.0, 0.0 }, new[] { device.m_ExposeTime, device.m_Gain });

        // The camera disconnects during a 1 s exposure and sends no frame.
        module.ExposureTime = 1000000;
        bool result = true;
        var run = new Thread(() => result = Run());
        run.Start();
        while (device.m_ExposeTime != 1000000) Thread.Sleep(1);
        Thread.Sleep(100);
        device.m_bConnected = false;
        // The 15 s join bounds the wait; the run must end in failure with the timeout message and
        // leave the device's settings as they were.
        Assert.True(run.Join(15000));
        Assert.False(result);
        Assert.Contains("采图超时", output.ToString());
        Assert.Equal(new[] { 3000.0, 0.0 }, new[] { device.m_ExposeTime, device.m_Gain });
    }

    [Fact]
    public void CameraRun_SavesEachBatchWithoutFalseAlarm()
    {
        AddCamera();
        module.SaveImage = true;
        ToolBase.Saveimg = true;
        ToolBase.MaxQueue = 3;
        string saveFolder = CamerBasedll.imageSavePath;
        // Old files are removed from the shared save folder so the count below only sees this
        // test's images.
        foreach (string file in Directory.GetFiles(saveFolder)) File.Delete(file);
        // A second saving module on the same camera keeps its own count.
        var other = new CamerBasedll { imageSourceMode = ImageSourceMode.采集卡, DeviceName = "相机1", SaveImage = true };
        job.L_toolList.Add(other);

        Assert.True(Run());
        Assert.True(other.ExeModule());
        // Four grabs in total: three from the tested module and one from the second module; the
        // test expects exactly three .jpg files.
        for (int i = 0; i < 2; i++) Assert.True(Run());
        // Polls for up to 100 × 50 ms for the files to appear, then waits 500 ms more so a late
        // extra file would still be counted.
        for (int wait = 0; wait < 100 && Directory.GetFiles(saveFolder).Length < 3; wait++) Thread.Sleep(50);
        Thread.Sleep(500);

        Assert.Equal(3, Directory.GetFiles(saveFolder, "*.jpg").Length);
        Assert.DoesNotContain("丢图", output.ToString());
    }

    [Fact]
    public void CameraRun_FailsWhenNotConnected()
    {
        AddCamera(connected: false);
        Assert.False(Run());
        Assert.Contains("未连接相机", output.ToString());

        module.DeviceName = "相机2";
        // The buffer is cleared so the second check can only match a message from the unknown
        // device name "相机2".
        output.GetStringBuilder().Clear();
        Assert.False(Run());
        Assert.Contains("未连接相机", output.ToString());
    }
}
