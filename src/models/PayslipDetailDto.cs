/*
 * Carries one payslip row as flat strings, filled by ReadPayslip in the payslips controller and
 * serialized as the JSON body of its GET responses. Every property is a nullable string whatever
 * the column type, so numbers and dates reach clients as the text ToString produced on the server.
 */
namespace webpay.models
{
    public class PayslipDetailDto
    {
        /// <summary>
        /// Each property is assigned from the column of the same name; renaming one changes the
        /// JSON field name clients see but not the column that is read.
        /// </summary>
        public string? کد_تفصیل { get; set; }
        public string? نام_پرسنل { get; set; }
        public string? کد_پرسنلی { get; set; }
        public string? FY { get; set; }
        public string? MOUNTH { get; set; }
        public string? NewOrdinance_CON { get; set; }
        public string? کد_ملی { get; set; }
        public string? محل_صدور { get; set; }
        public string? تاریخ_تولد { get; set; }
        public string? محل_تولد { get; set; }
        public string? نام_پدر { get; set; }
        public string? جنسیت { get; set; }
        public string? شماره_بیمه { get; set; }
        public string? ملیت { get; set; }
        public string? شماره_حساب { get; set; }
        public string? ماه_شمسی { get; set; }
        public string? تاریخ_حکم { get; set; }
        public string? شماره_حکم { get; set; }
        public string? تاریخ_استخدام { get; set; }
        public string? روزهای_کارکرد { get; set; }
        public string? ساعت_اضافه_کاری { get; set; }
        public string? ساعت_تعطیل_کاری { get; set; }
        public string? ساعت_کسر_کار { get; set; }
        public string? تعداد_روز_ماموریت { get; set; }
        public string? ساعت_کارکرد_پرسنل_ساعتی { get; set; }
        public string? تعداد_روز_ایاب_و_ذهاب { get; set; }
        public string? تعداد_روز_غیبت { get; set; }
        public string? تعداد_روز_معوقه { get; set; }
        public string? ساعت_شبکاری { get; set; }
        public string? نوع_حکم { get; set; }
        public string? مرخصی { get; set; }
        public string? مانده_مرخصی { get; set; }
        public string? مبلغ_کل_بازپرداختی_وام { get; set; }
        public string? کل_مبلغ_وام { get; set; }
        public string? مانده_وام { get; set; }
        public string? عیدی_ماهیانه { get; set; }
        public string? سنوات_خدمت_ماهیانه { get; set; }
        /// <summary>
        /// ReadPayslip sets every property listed here, so a new property stays null unless a
        /// matching column read is added there.
        /// </summary>
        public string? EmployeeType_con { get; set; }
    }
}
