// Does the platform's part for the module: registers a stand-in camera, puts the module into job
// 流程1, selects the job and creates the module's settings window. With no argument it shows the
// window and saves the module when it closes; with `run N` it runs the job N times.
using HalconDotNet;
using Kintai.VisionCore;
using QT.AlgorithmWindow;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using ZenviNo;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        string solutionPath = Configuration.Systempath + @"\Solution.sol";
        bool run = args.Length == 2 && args[0] == "run";
        CamerProject.Instance.AcqDeviceList.Add(new AcqDevice { m_CamName = "相机1", m_bConnected = true });
        ToolBase.Saveimg = true;
        ToolBase.MaxQueue = 3;

        var module = new CamerBasedll();
        if (run && File.Exists(solutionPath))
            using (var stream = new FileStream(solutionPath, FileMode.Open))
                module = (CamerBasedll)new BinaryFormatter().Deserialize(stream);
        module.ModuleParam.ModuleName = "采集图像";
        var job = new Cthread { jobName = "流程1" };
        job.L_toolList.Add(module);
        Cthread.L_jobList.Add(job);
        UI_Tool.M_instance.jobView.SelectedNode = UI_Tool.M_instance.jobView.Nodes.Add(job.jobName);
        var window = new UI_CamerBase(module);

        if (!run)
        {
            Application.Run(window);
            using (var stream = new FileStream(solutionPath, FileMode.Create))
                new BinaryFormatter().Serialize(stream, module);
            return;
        }
        Solution.starfrom = true;
        for (int i = 1; i <= int.Parse(args[1]); i++)
        {
            Console.WriteLine($"第{i}次运行");
            foreach (ToolBase tool in job.L_toolList)
            {
                tool.ExeModule();
                foreach (var output in tool.L_outputs)
                {
                    object value = output.Value;
                    if (value is HImage image && image.IsInitialized())
                    {
                        image.GetImageSize(out int width, out int height);
                        value = $"{width} × {height}";
                    }
                    else if (value is List<string> files)
                        value = string.Join(", ", files);
                    Console.WriteLine($"  {output.Name}: {value}");
                }
            }
        }
        // A platform goes on running; give the background save of the last batch time to finish.
        Thread.Sleep(1000);
    }
}
