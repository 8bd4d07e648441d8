namespace SCADA.Consts
{
    public class CompanyNames
    {
        public const string Modicon = "莫迪康(Modicon)";

        public const string Mitsubishi = "三菱电机(Mitsubishi)";

        public const string Siemens = "西门子(Siemens)";

        public const string Omron = "欧姆龙(Omron)";

        public const string Keyence ="基恩士(Keyence)";

        public const string Panasonic ="松下(Panasonic)";

        public const string Idec = "和泉(IDEC)";

        public const string Yaskawa = "安川电机(Yaskawa)";

        public const string Delta = "台达(Delta)";

        public const string Fatek = "永宏(FATEK)";

        public const string XinJie = "信捷(XINJIE)";

        public const string Inovance = "汇川(Inovance)";

        public const string Atlas = "阿特拉斯(Atlas)";

        public const string AB = "罗克韦尔(AllenBradley)";

        public const string Koyo = "光洋(Koyo)";

        public const string YingZhan = "上海英展";

        public const string OPC = "OPC";

        public const string ScanReader = "扫码枪(BarcodeScanner)";
        public const string Fanuc = "发那科(Fanuc)";
        public const string KuKa = "库卡(Kuka)";

        public const string Kawasaki = "库卡(Kawasaki)";

        public const string ABB = "ABB";


        public const string Others = "Others";
    }
}
