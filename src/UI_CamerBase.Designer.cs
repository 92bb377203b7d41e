namespace ZenviNo
{
    partial class UI_CamerBase
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.hWindow_Final1 = new VisionControls.CtlBase.HWindow_Final();
            this.lbl_imageName = new System.Windows.Forms.Label();
            this.lbl_imageNum = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmb_imageSource = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmb_device = new System.Windows.Forms.ComboBox();
            this.chk_Usumodeldata = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.num_ExposureTime = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.num_GainTime = new System.Windows.Forms.NumericUpDown();
            this.chk_SaveImage = new System.Windows.Forms.CheckBox();
            this.chk_RGBToGray = new System.Windows.Forms.CheckBox();
            this.chk_Copen3s = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.num_swidth = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.num_sheight = new System.Windows.Forms.NumericUpDown();
            this.chk_Distrocalibcheck = new System.Windows.Forms.CheckBox();
            this.tbx_Distorcalibmodel = new System.Windows.Forms.TextBox();
            this.tbx_imagePath = new System.Windows.Forms.TextBox();
            this.btn_selectImage = new System.Windows.Forms.Button();
            this.tbx_imageDirectoryPath = new System.Windows.Forms.TextBox();
            this.btn_selectDirectory = new System.Windows.Forms.Button();
            this.btn_previous = new System.Windows.Forms.Button();
            this.btn_next = new System.Windows.Forms.Button();
            this.btn_run = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // hWindow_Final1
            // 
            this.hWindow_Final1.BackColor = System.Drawing.Color.Black;
            this.hWindow_Final1.Location = new System.Drawing.Point(12, 12);
            this.hWindow_Final1.Size = new System.Drawing.Size(480, 384);
            // 
            // lbl_imageName
            // 
            this.lbl_imageName.Location = new System.Drawing.Point(12, 404);
            this.lbl_imageName.Size = new System.Drawing.Size(380, 20);
            // 
            // lbl_imageNum
            // 
            this.lbl_imageNum.Location = new System.Drawing.Point(400, 404);
            this.lbl_imageNum.Size = new System.Drawing.Size(92, 20);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(506, 15);
            this.label1.Size = new System.Drawing.Size(70, 20);
            this.label1.Text = "图像源";
            // 
            // cmb_imageSource
            // 
            this.cmb_imageSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_imageSource.Location = new System.Drawing.Point(580, 12);
            this.cmb_imageSource.Size = new System.Drawing.Size(200, 21);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(506, 45);
            this.label2.Size = new System.Drawing.Size(70, 20);
            this.label2.Text = "相机";
            // 
            // cmb_device
            // 
            this.cmb_device.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_device.Location = new System.Drawing.Point(580, 42);
            this.cmb_device.Size = new System.Drawing.Size(200, 21);
            // 
            // chk_Usumodeldata
            // 
            this.chk_Usumodeldata.Location = new System.Drawing.Point(506, 72);
            this.chk_Usumodeldata.Size = new System.Drawing.Size(274, 22);
            this.chk_Usumodeldata.Text = "使用模块曝光与增益";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(506, 103);
            this.label3.Size = new System.Drawing.Size(70, 20);
            this.label3.Text = "曝光";
            // 
            // num_ExposureTime
            // 
            this.num_ExposureTime.Location = new System.Drawing.Point(580, 100);
            this.num_ExposureTime.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            this.num_ExposureTime.Size = new System.Drawing.Size(200, 20);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(506, 131);
            this.label4.Size = new System.Drawing.Size(70, 20);
            this.label4.Text = "增益";
            // 
            // num_GainTime
            // 
            this.num_GainTime.DecimalPlaces = 1;
            this.num_GainTime.Location = new System.Drawing.Point(580, 128);
            this.num_GainTime.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.num_GainTime.Size = new System.Drawing.Size(200, 20);
            // 
            // chk_SaveImage
            // 
            this.chk_SaveImage.Location = new System.Drawing.Point(506, 156);
            this.chk_SaveImage.Size = new System.Drawing.Size(134, 22);
            this.chk_SaveImage.Text = "保存图像";
            // 
            // chk_RGBToGray
            // 
            this.chk_RGBToGray.Location = new System.Drawing.Point(646, 156);
            this.chk_RGBToGray.Size = new System.Drawing.Size(134, 22);
            this.chk_RGBToGray.Text = "彩色转灰度";
            // 
            // chk_Copen3s
            // 
            this.chk_Copen3s.Location = new System.Drawing.Point(506, 184);
            this.chk_Copen3s.Size = new System.Drawing.Size(274, 22);
            this.chk_Copen3s.Text = "布匹方式打开";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(506, 215);
            this.label5.Size = new System.Drawing.Size(70, 20);
            this.label5.Text = "宽度缩放";
            // 
            // num_swidth
            // 
            this.num_swidth.DecimalPlaces = 2;
            this.num_swidth.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.num_swidth.Location = new System.Drawing.Point(580, 212);
            this.num_swidth.Size = new System.Drawing.Size(200, 20);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(506, 243);
            this.label6.Size = new System.Drawing.Size(70, 20);
            this.label6.Text = "高度缩放";
            // 
            // num_sheight
            // 
            this.num_sheight.DecimalPlaces = 2;
            this.num_sheight.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.num_sheight.Location = new System.Drawing.Point(580, 240);
            this.num_sheight.Size = new System.Drawing.Size(200, 20);
            // 
            // chk_Distrocalibcheck
            // 
            this.chk_Distrocalibcheck.Location = new System.Drawing.Point(506, 268);
            this.chk_Distrocalibcheck.Size = new System.Drawing.Size(90, 22);
            this.chk_Distrocalibcheck.Text = "畸变矫正";
            // 
            // tbx_Distorcalibmodel
            // 
            this.tbx_Distorcalibmodel.Location = new System.Drawing.Point(600, 268);
            this.tbx_Distorcalibmodel.Size = new System.Drawing.Size(180, 20);
            // 
            // tbx_imagePath
            // 
            this.tbx_imagePath.Location = new System.Drawing.Point(506, 300);
            this.tbx_imagePath.ReadOnly = true;
            this.tbx_imagePath.Size = new System.Drawing.Size(184, 20);
            // 
            // btn_selectImage
            // 
            this.btn_selectImage.Location = new System.Drawing.Point(696, 298);
            this.btn_selectImage.Size = new System.Drawing.Size(84, 24);
            this.btn_selectImage.Text = "选择图像";
            this.btn_selectImage.Click += new System.EventHandler(this.btn_selectImage_Click);
            // 
            // tbx_imageDirectoryPath
            // 
            this.tbx_imageDirectoryPath.Location = new System.Drawing.Point(506, 330);
            this.tbx_imageDirectoryPath.ReadOnly = true;
            this.tbx_imageDirectoryPath.Size = new System.Drawing.Size(184, 20);
            // 
            // btn_selectDirectory
            // 
            this.btn_selectDirectory.Location = new System.Drawing.Point(696, 328);
            this.btn_selectDirectory.Size = new System.Drawing.Size(84, 24);
            this.btn_selectDirectory.Text = "选择文件夹";
            this.btn_selectDirectory.Click += new System.EventHandler(this.btn_selectDirectory_Click);
            // 
            // btn_previous
            // 
            this.btn_previous.Location = new System.Drawing.Point(506, 366);
            this.btn_previous.Size = new System.Drawing.Size(84, 28);
            this.btn_previous.Text = "上一张";
            this.btn_previous.Click += new System.EventHandler(this.btn_previous_Click);
            // 
            // btn_next
            // 
            this.btn_next.Location = new System.Drawing.Point(601, 366);
            this.btn_next.Size = new System.Drawing.Size(84, 28);
            this.btn_next.Text = "下一张";
            this.btn_next.Click += new System.EventHandler(this.btn_next_Click);
            // 
            // btn_run
            // 
            this.btn_run.Location = new System.Drawing.Point(696, 366);
            this.btn_run.Size = new System.Drawing.Size(84, 28);
            this.btn_run.Text = "执行";
            this.btn_run.Click += new System.EventHandler(this.btn_run_Click);
            // 
            // UI_CamerBase
            // 
            this.ClientSize = new System.Drawing.Size(794, 432);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.hWindow_Final1, this.lbl_imageName, this.lbl_imageNum, this.label1, this.cmb_imageSource,
                this.label2, this.cmb_device, this.chk_Usumodeldata, this.label3, this.num_ExposureTime,
                this.label4, this.num_GainTime, this.chk_SaveImage, this.chk_RGBToGray, this.chk_Copen3s,
                this.label5, this.num_swidth, this.label6, this.num_sheight, this.chk_Distrocalibcheck,
                this.tbx_Distorcalibmodel, this.tbx_imagePath, this.btn_selectImage, this.tbx_imageDirectoryPath,
                this.btn_selectDirectory, this.btn_previous, this.btn_next, this.btn_run });
            this.Text = "采集图像";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        internal VisionControls.CtlBase.HWindow_Final hWindow_Final1;
        internal System.Windows.Forms.Label lbl_imageName;
        internal System.Windows.Forms.Label lbl_imageNum;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmb_imageSource;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmb_device;
        private System.Windows.Forms.CheckBox chk_Usumodeldata;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown num_ExposureTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown num_GainTime;
        private System.Windows.Forms.CheckBox chk_SaveImage;
        private System.Windows.Forms.CheckBox chk_RGBToGray;
        private System.Windows.Forms.CheckBox chk_Copen3s;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown num_swidth;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown num_sheight;
        private System.Windows.Forms.CheckBox chk_Distrocalibcheck;
        private System.Windows.Forms.TextBox tbx_Distorcalibmodel;
        internal System.Windows.Forms.TextBox tbx_imagePath;
        private System.Windows.Forms.Button btn_selectImage;
        internal System.Windows.Forms.TextBox tbx_imageDirectoryPath;
        private System.Windows.Forms.Button btn_selectDirectory;
        private System.Windows.Forms.Button btn_previous;
        private System.Windows.Forms.Button btn_next;
        private System.Windows.Forms.Button btn_run;
    }
}
