using System;                     // Import class chứa các class dữ liệu cơ bản.
using System.Collections.Generic; // Import class dùng cho tập hợp.
using System.Linq;                // Kiểu dữ liệu dạng truy vấn
using System.Text;                // Import class dùng cho việc mã hóa và giải mã.
using System.Threading.Tasks;     // Import class dùng cho việc lập trình bất đồng bộ và lập trình song song.
using System.Windows.Forms;

using Autodesk.Revit.ApplicationServices;         // Import class dùng để tương tác với ứng dụng Revit.
using Autodesk.Revit.Attributes;                  // Import class dùng để thiết lập thuộc tính cho những command Revit.
using Autodesk.Revit.DB;                          // Truy xuất đến những tài nguyên như CSDL, Element, Family, ...
using Autodesk.Revit.DB.Architecture;             // Truy xuất đến những đối tượng phần kiến trúc.
using Autodesk.Revit.DB.Structure;                // Truy xuất đến những đối tượng phần kết cấu.
using Autodesk.Revit.Exceptions;                  // Import các Exception trong Revit.
using Autodesk.Revit.UI;                          // Import class dùng để tương tác đến giao diện người dùng.
using Autodesk.Revit.UI.Events;                   // Import class dùng cho sự kiện ghi nhật ký trong chương trình.
using Autodesk.Revit.UI.Selection;                // Import class dùng để thao tác trên các đối tượng.

// Namespace chứa tên dự án.
namespace Vidu5
{
    // Thiết lập thuộc tính cho command Revit
    // Là cách đặt Transaction cho command.
    [Transaction(TransactionMode.Manual)]

    // Khởi tạo một lớp kế thừa từ interface IExternalCommand.
    public class DrawBeamRebarCommand : IExternalCommand
    {
        // Hàm tìm kiếm 1 phần tử đại diện cho đối tượng cần thao tác 
        // bằng cách sử dụng lọc theo lớp cơ sở - từ đó truy xuất đến những đối tượng con theo tên đối tượng cần tìm.
        // doc: thuộc tính dùng để lấy dữ liệu liên quan đến CSDl của dự án.
        // kieu: kiểu của lớp đối tượng cần lọc.
        // tendoituong: là giá trị tên của đối tượng cần tìm.
        public static Element timkiemphantutheoten(Document doc, Type kieu, string tendoituong)
        {
            // Hàm trả về 1 phần tử Element hỗ trợ LinQ đại diện cho đối tượng cần tìm.
            return new FilteredElementCollector(doc).OfClass(kieu).FirstOrDefault(e => e.Name.Equals(tendoituong));
        }

        // Hàm xóa đối tượng được truyền dựa vào tên.
        // doc: thuộc tính dùng để lấy dữ liệu liên quan đến CSDl của dự án.
        // kieu: kiểu của lớp đối tượng cần lọc.
        // ten: là giá trị tên của đối tượng cần tìm.
        public void xoadoituongtheoten(Document doc, Type kieu, string ten)
        {
            // Hàm tìm kiếm 1 phần tử đại diện cho đối tượng cần xóa bằng cách truy xuất đến hàm tìm kiếm đối tượng theo tên.
            Element elem_delete = timkiemphantutheoten(doc, kieu, ten);

            // Đối tượng Transaction dùng để đóng gói thao tác khi thiết lập thay đổi đối tượng của dự án.
            // doc: thuộc tính dùng để lấy dữ liệu liên quan đến CSDl của dự án.
            // "Xoa phan tu": là tên đặt cho phần ủy thác này.
            using (Transaction tran = new Transaction(doc, "Xoa phan tu"))
            {
                // Bắt đầu thao tác hủy bỏ trong Transaction.
                tran.Start();

                // Thao tác xóa phần tử có trong CSDL.
                // Id: trả về ID của đối tượng Element dự án.
                doc.Delete(elem_delete.Id);

                // Hoàn tất thao tác hủy bỏ trong Transaction.
                tran.Commit();
            }
        }

        // Hàm phương thức bắt buộc của interface IExternalCommand do Revit API cung cấp.
        // commandData: thuộc tính dùng để lấy dữ liệu liên quan đến giao diện người dùng của Revit.
        // message: "cửa sổ thông báo" dùng để hiển thị ng dùng "THÔNG TIN DỰ ÁN / TÌNH TRẠNG", nó được truyền theo kiểu tham chiếu.
        // elements: trả lại 1 chuỗi Element cho phép chức năng.
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // UIApplication: cung cấp giao diện người dùng của ứng dụng Revit hiện tại đang chạy.
            UIApplication app = commandData.Application;

            // UIDocument: đại diện cho giao diện người dùng của dự án đang chạy.
            UIDocument document = app.ActiveUIDocument;

            // Document: đại diện cho CSDL của dự án đang chạy.
            Document doc = document.Document;

            // Application: đại diện cho ứng dụng Revit đang chạy.
            Autodesk.Revit.ApplicationServices.Application revit = app.Application;

            // Hàm vẽ thép dầm
            VeThepDamRDCAD.VeDamRDCAD(document);
     
            // Trả kết quả cho hàm phương thức Execute là biến kết mà đối tượng Command cần có khi gọi lại lệnh Command tương ứng.
            return Result.Succeeded;
        }
    }
}
