using Kintai.VisionCore;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 采集图像模块的设置窗口
    /// </summary>
    public partial class UI_CamerBase : Form
    {
        /// <summary>
        /// 当前设置窗口，由构造函数赋值
        /// </summary>
        public static UI_CamerBase Instance;

        /// <summary>
        /// 编辑的模块
        /// </summary>
        private readonly CamerBasedll camerBase;

        public UI_CamerBase(CamerBasedll camerBase)
        {
            InitializeComponent();
            Instance = this;
            this.camerBase = camerBase;
            cmb_imageSource.Items.AddRange(Enum.GetNames(typeof(ImageSourceMode)));
            cmb_device.Items.AddRange(CamerProject.Instance.AcqDeviceList.Select(c => c.m_CamName).ToArray());
            LoadParam();
        }

        /// <summary>
        /// 从模块读取参数
        /// </summary>
        private void LoadParam()
        {
            cmb_imageSource.SelectedIndex = (int)camerBase.imageSourceMode;
            cmb_device.SelectedItem = camerBase.DeviceName;
            chk_Usumodeldata.Checked = camerBase.Usumodeldata;
            num_ExposureTime.Value = (decimal)camerBase.ExposureTime;
            num_GainTime.Value = (decimal)camerBase.GainTime;
            chk_SaveImage.Checked = camerBase.SaveImage;
            chk_RGBToGray.Checked = camerBase.operatetool.RGBToGray;
            chk_Copen3s.Checked = camerBase.Copen3s;
            num_swidth.Value = (decimal)camerBase.swidth;
            num_sheight.Value = (decimal)camerBase.sheight;
            chk_Distrocalibcheck.Checked = camerBase.Distrocalibcheck;
            tbx_Distorcalibmodel.Text = camerBase.Distorcalibmodel;
            tbx_imagePath.Text = camerBase.imagePath;
            tbx_imageDirectoryPath.Text = camerBase.imageDirectoryPath;
        }

        /// <summary>
        /// 把参数写回模块
        /// </summary>
        private void SaveParam()
        {
            camerBase.imageSourceMode = (ImageSourceMode)cmb_imageSource.SelectedIndex;
            camerBase.DeviceName = cmb_device.Text;
            camerBase.Usumodeldata = chk_Usumodeldata.Checked;
            camerBase.ExposureTime = (double)num_ExposureTime.Value;
            camerBase.GainTime = (double)num_GainTime.Value;
            camerBase.SaveImage = chk_SaveImage.Checked;
            camerBase.operatetool.RGBToGray = chk_RGBToGray.Checked;
            camerBase.Copen3s = chk_Copen3s.Checked;
            camerBase.swidth = (double)num_swidth.Value;
            camerBase.sheight = (double)num_sheight.Value;
            camerBase.Distrocalibcheck = chk_Distrocalibcheck.Checked;
            camerBase.Distorcalibmodel = tbx_Distorcalibmodel.Text;
        }

        private void btn_selectImage_Click(object sender, EventArgs e) => camerBase.operatetool.SelectImagePath(camerBase);

        private void btn_selectDirectory_Click(object sender, EventArgs e) => camerBase.operatetool.SelectImageDirectory(camerBase);

        private void btn_previous_Click(object sender, EventArgs e) => camerBase.operatetool.PreviousImage(camerBase);

        private void btn_next_Click(object sender, EventArgs e) => camerBase.operatetool.NextImage(camerBase);

        /// <summary>
        /// 执行：与流程运行的是同一个模块
        /// </summary>
        private void btn_run_Click(object sender, EventArgs e)
        {
            SaveParam();
            camerBase.ExeModule();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            SaveParam();
            base.OnFormClosing(e);
        }
    }
}
