/*
 * Serves payslip rows from the Payslips table, in the database named by the PayrollDb connection
 * string, as JSON. Each GET action opens its own connection, runs one query and passes each row to
 * ReadPayslip, which copies a fixed set of columns into a PayslipDetailDto by column name. The
 * list action returns every row. The lookup action filters by employee, year and month and returns
 * the first match or 404. Requests share nothing but the injected configuration.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Data.SqlClient;
using webpay.models;

namespace webpay.Controllers
{
    /// <summary>
    /// Resolves to api/Payslips; with ApiController, the int year and month parameters bind from
    /// the query string.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class PayslipsController : ControllerBase
    {
        /// <summary>
        /// Set once by dependency injection in the constructor and read on each request to get the
        /// connection string.
        /// </summary>
        private readonly IConfiguration _configuration;

        public PayslipsController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

         [HttpGet]
        public async Task<IActionResult> GetAllPayslips()
        {
            // The using declarations dispose reader, command and connection in reverse order when
            // the method ends, so all rows are copied into the list while the connection is still
            // open.
            using var connection = new SqlConnection(_configuration.GetConnectionString("PayrollDb"));

            await connection.OpenAsync();

            using var command = new SqlCommand("SELECT * FROM Payslips", connection);

            using var reader = await command.ExecuteReaderAsync();

            var payslips = new List<PayslipDetailDto>();
            // An empty table yields an empty list and a 200 response, not 404.
            while (await reader.ReadAsync())
            {
                payslips.Add(ReadPayslip(reader));
            }

            return Ok(payslips);
        }

        // Get a specific employee's payslip by employee ID, year, and month
        [HttpGet("employee")]
        public async Task<ActionResult<PayslipDetailDto>> GetEmployeePayslip(
            [FromQuery] string employeeId,
            int year,
            int month)
        {
            using var connection = new SqlConnection(_configuration.GetConnectionString("PayrollDb"));

            await connection.OpenAsync();

            string sql = @"SELECT * FROM Payslips WHERE EmployeeID = @EmployeeID AND Year = @Year AND Month = @Month";

            using var command = new SqlCommand(sql, connection);
            // Values are sent as parameters rather than spliced into the SQL text; AddWithValue
            // infers the SQL type from the .NET type, so employeeId is sent as a string.
            command.Parameters.AddWithValue("@EmployeeID", employeeId);
            command.Parameters.AddWithValue("@Year", year);
            command.Parameters.AddWithValue("@Month", month);

            using var reader = await command.ExecuteReaderAsync();

            // Only the first matching row is read; any further rows with the same employee, year
            // and month are ignored.
            if (await reader.ReadAsync())
            {
                return Ok(ReadPayslip(reader));
            }
            else
            {
                return NotFound();
            }
        }

        /// <summary>
        /// Reads columns by name, so each one must exist in the SELECT * result or the indexer
        /// throws; a database NULL becomes an empty string because DBNull.ToString returns one, so
        /// these properties come out empty rather than null.
        /// </summary>
        private static PayslipDetailDto ReadPayslip(SqlDataReader reader)
        {
            return new PayslipDetailDto
            {
                کد_تفصیل = reader["کد_تفصیل"].ToString(),
                نام_پرسنل = reader["نام_پرسنل"].ToString(),
                کد_پرسنلی = reader["کد_پرسنلی"].ToString(),
                FY = reader["FY"].ToString(),
                MOUNTH = reader["MOUNTH"].ToString(),
                NewOrdinance_CON = reader["NewOrdinance_CON"].ToString(),
                کد_ملی = reader["کد_ملی"].ToString(),
                محل_صدور = reader["محل_صدور"].ToString(),
                تاریخ_تولد = reader["تاریخ_تولد"].ToString(),
                محل_تولد = reader["محل_تولد"].ToString(),
                نام_پدر = reader["نام_پدر"].ToString(),
                جنسیت = reader["جنسیت"].ToString(),
                شماره_بیمه = reader["شماره_بیمه"].ToString(),
                ملیت = reader["ملیت"].ToString(),
                شماره_حساب = reader["شماره_حساب"].ToString(),
                ماه_شمسی = reader["ماه_شمسی"].ToString(),
                تاریخ_حکم = reader["تاریخ_حکم"].ToString(),
                شماره_حکم = reader["شماره_حکم"].ToString(),
                تاریخ_استخدام = reader["تاریخ_استخدام"].ToString(),
                روزهای_کارکرد = reader["روزهای_کارکرد"].ToString(),
                ساعت_اضافه_کاری = reader["ساعت_اضافه_کاری"].ToString(),
                ساعت_تعطیل_کاری = reader["ساعت_تعطیل_کاری"].ToString(),
                ساعت_کسر_کار = reader["ساعت_کسر_کار"].ToString(),
                تعداد_روز_ماموریت = reader["تعداد_روز_ماموریت"].ToString(),
                ساعت_کارکرد_پرسنل_ساعتی = reader["ساعت_کارکرد_پرسنل_ساعتی"].ToString(),
                تعداد_روز_ایاب_و_ذهاب = reader["تعداد_روز_ایاب_و_ذهاب"].ToString(),
                تعداد_روز_غیبت = reader["تعداد_روز_غیبت"].ToString(),
                تعداد_روز_معوقه = reader["تعداد_روز_معوقه"].ToString(),
                ساعت_شبکاری = reader["ساعت_شبکاری"].ToString(),
                نوع_حکم = reader["نوع_حکم"].ToString(),
                مرخصی = reader["مرخصی"].ToString(),
                مانده_مرخصی = reader["مانده_مرخصی"].ToString(),
                مبلغ_کل_بازپرداختی_وام = reader["مبلغ_کل_بازپرداختی_وام"].ToString(),
                کل_مبلغ_وام = reader["کل_مبلغ_وام"].ToString(),
                مانده_وام = reader["مانده_وام"].ToString(),
                عیدی_ماهیانه = reader["عیدی_ماهیانه"].ToString(),
                سنوات_خدمت_ماهیانه = reader["سنوات_خدمت_ماهیانه"].ToString(),
                EmployeeType_con = reader["EmployeeType_con"].ToString()
            };
        }
    }
}
