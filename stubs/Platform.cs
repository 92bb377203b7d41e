// Stand-in for the machine-vision platform that loads the module (a host program, not rebuilt):
// tools and jobs, the output window, the job tree, the image display and the camera manager, with
// just what the module calls. AcqDevice stands in for a camera, a device.
using HalconDotNet;
using QT.AlgorithmWindow;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VisionControls.CtlBase;

namespace Kintai.VisionCore
{
    /// <summary>
    /// A tool that a job runs. Its outputs are read by later tools.
    /// </summary>
    [Serializable]
    public abstract class ToolBase
    {
        /// <summary>Platform switch for saving images.</summary>
        public static bool Saveimg = false;
        /// <summary>How many frames a save batch holds.</summary>
        public static int MaxQueue = 10;
        /// <summary>An operator tool is running.</summary>
        public static bool Operatoolrun = false;

        public ModuleParam ModuleParam = new ModuleParam();
        [NonSerialized]
        public HImageEX HImage;
        [NonSerialized]
        public List<ToolOutput> L_outputs = new List<ToolOutput>();

        public abstract bool ExeModule();

        public void DelectOutput() => L_outputs = new List<ToolOutput>();

        public void AddOutPutParam(string name, string type, object value) =>
            L_outputs.Add(new ToolOutput { Name = name, Type = type, Value = value });

        /// <summary>The job whose tool list holds this tool, or null.</summary>
        public Cthread GetJoeName() => Cthread.L_jobList.FirstOrDefault(j => j.L_toolList.Contains(this));

        public UI_ImageWindow GetImageWindowControl() => UI_ImageWindow.M_instance;
    }

    [Serializable]
    public class ModuleParam
    {
        public string ModuleName = string.Empty;
        public int ProjectID = 0;
        public string tooltype = string.Empty;
        public bool IsUse = true;
    }

    public class ToolOutput
    {
        public string Name, Type;
        public object Value;
    }

    [Serializable]
    public class CommonResult
    {
        public int ProjectId;
        public string Tooltype;
        public double Image_piX, Image_piY;
    }

    public enum DataType { 图像, 整数, 小数, 文件路径, 布尔 }

    public enum Format { Mono, Depth }

    /// <summary>
    /// An image with what later tools need to know of it.
    /// </summary>
    [Serializable]
    public class HImageEX : HImage
    {
        public Format Format = Format.Mono;
        public double ScaleX = 1, ScaleY = 1, ScaleZ = 1;
        public double S_min = 0, S_max = 255;
        public string Distorcalibmodel = string.Empty;

        public static HImageEX Instance(HObject image) => image.CopyTo(new HImageEX());
    }

    /// <summary>
    /// A job: a named list of tools run in order. The platform's jobs are in L_jobList.
    /// </summary>
    public class Cthread
    {
        public static List<Cthread> L_jobList = new List<Cthread>();
        public string jobName = string.Empty;
        public Dictionary<string, List<CommonResult>> ResultsDic = new Dictionary<string, List<CommonResult>>();
        public List<ToolBase> L_toolList = new List<ToolBase>();

        public static Cthread FindJobByName(string name) => L_jobList.FirstOrDefault(j => j.jobName == name);
    }

    public static class Solution
    {
        /// <summary>A solution run is going on.</summary>
        public static bool starfrom = false;
    }

    public static class Configuration
    {
        /// <summary>The program's folder.</summary>
        public static string Systempath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
    }

    public static class Log
    {
        public static void SaveError(Exception ex) => Console.Error.WriteLine(ex);
    }

    /// <summary>
    /// The camera manager.
    /// </summary>
    public class CamerProject
    {
        public static CamerProject Instance = new CamerProject();
        public List<AcqDevice> AcqDeviceList = new List<AcqDevice>();
    }

    /// <summary>
    /// Stand-in for a camera. A capture makes a frame on another thread after the exposure time, as
    /// a camera's callback would: Width x Height, its gray level rising with exposure and gain, a
    /// "real" depth frame when Is3D is set; none when the camera was disconnected by then.
    /// </summary>
    public class AcqDevice
    {
        public string m_CamName = string.Empty;
        public bool m_bConnected = false;
        public double m_ExposeTime = 3000;
        public double m_Gain = 0;
        public int Width = 640, Height = 480;
        public bool Is3D = false;
        public double ScaleX = 1, ScaleY = 1, ScaleZ = 1;
        public ManualResetEvent eventWait = new ManualResetEvent(false);
        public HImage m_Image;

        public void SetExposureTime(double exposureTime) => m_ExposeTime = exposureTime;

        public void SetGain(double gain) => m_Gain = gain;

        public bool CaptureImage(bool auto)
        {
            if (!m_bConnected) return false;
            new Thread(() =>
            {
                // Gain in dB; 3000 us at 0 dB gives level 75.
                float level = (float)(m_ExposeTime / 40 * Math.Pow(10, m_Gain / 20));
                Thread.Sleep((int)(m_ExposeTime / 1000));
                if (!m_bConnected) return;
                var pixels = new float[Width * Height];
                for (int i = 0; i < pixels.Length; i++) pixels[i] = Is3D ? level : Math.Min(255, level);
                var frame = new HImage();
                frame.Set(Width, Height, 1, Is3D ? "real" : "byte", pixels);
                m_Image = frame;
                eventWait.Set();
            }) { IsBackground = true }.Start();
            return true;
        }
    }
}

namespace QT.AlgorithmWindow
{
    /// <summary>
    /// The output window: writes each line to standard output.
    /// </summary>
    public class UI_Out
    {
        public static UI_Out M_instance = new UI_Out();

        public void Output(string msg, Color color) => Console.WriteLine(msg);

        public void OutputMsg(string msg, Color color) => Output(msg, color);
    }

    /// <summary>
    /// The job tree; the selected node names the selected job.
    /// </summary>
    public class UI_Tool
    {
        public static UI_Tool M_instance = new UI_Tool();
        public TreeView jobView = new TreeView();
    }

    /// <summary>
    /// The platform's main image window.
    /// </summary>
    public class UI_ImageWindow
    {
        public static UI_ImageWindow M_instance = new UI_ImageWindow();
        public HWindow_Final hwc_imageWindow = new HWindow_Final();
    }
}

namespace VisionControls.CtlBase
{
    /// <summary>
    /// An image display control.
    /// </summary>
    public class HWindow_Final : PictureBox
    {
        public HWindow_Final() { SizeMode = PictureBoxSizeMode.Zoom; }

        public void HobjectToHimage(Kintai.VisionCore.HImageEX image)
        {
            var old = Image;
            Image = image.ToBitmap();
            old?.Dispose();
        }

        public void ClearWindow() => Image = null;
    }
}
