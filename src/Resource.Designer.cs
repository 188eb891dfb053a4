namespace Kernel {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Kernel.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AbortedByUser {
            get {
                return ResourceManager.GetString("AbortedByUser", resourceCulture);
            }
        }
        
        public static string ActionExport {
            get {
                return ResourceManager.GetString("ActionExport", resourceCulture);
            }
        }
        
        public static string ActionImport {
            get {
                return ResourceManager.GetString("ActionImport", resourceCulture);
            }
        }
        
        public static string AppFileOpenError {
            get {
                return ResourceManager.GetString("AppFileOpenError", resourceCulture);
            }
        }
        
        public static string BRCantBeAplied_fmt2 {
            get {
                return ResourceManager.GetString("BRCantBeAplied_fmt2", resourceCulture);
            }
        }
        
        public static string ClearList {
            get {
                return ResourceManager.GetString("ClearList", resourceCulture);
            }
        }
        
        public static string Confirmation {
            get {
                return ResourceManager.GetString("Confirmation", resourceCulture);
            }
        }
        
        public static string Copy_of_Object {
            get {
                return ResourceManager.GetString("Copy_of_Object", resourceCulture);
            }
        }
        
        public static string CreateCopyOfObject {
            get {
                return ResourceManager.GetString("CreateCopyOfObject", resourceCulture);
            }
        }
        
        public static string cs_And {
            get {
                return ResourceManager.GetString("cs_And", resourceCulture);
            }
        }
        
        public static string cs_ClearList {
            get {
                return ResourceManager.GetString("cs_ClearList", resourceCulture);
            }
        }
        
        public static string cs_DataManager {
            get {
                return ResourceManager.GetString("cs_DataManager", resourceCulture);
            }
        }
        
        public static string cs_fmt_LessOrEqualThan {
            get {
                return ResourceManager.GetString("cs_fmt_LessOrEqualThan", resourceCulture);
            }
        }
        
        public static string cs_fmt_LessThan {
            get {
                return ResourceManager.GetString("cs_fmt_LessThan", resourceCulture);
            }
        }
        
        public static string cs_fmt_MoreOrEqualThan {
            get {
                return ResourceManager.GetString("cs_fmt_MoreOrEqualThan", resourceCulture);
            }
        }
        
        public static string cs_fmt_MoreThan {
            get {
                return ResourceManager.GetString("cs_fmt_MoreThan", resourceCulture);
            }
        }
        
        public static string cs_ModName_DeletedObject_fmt {
            get {
                return ResourceManager.GetString("cs_ModName_DeletedObject_fmt", resourceCulture);
            }
        }
        
        public static string cs_ModName_LinkChanged_fmt3 {
            get {
                return ResourceManager.GetString("cs_ModName_LinkChanged_fmt3", resourceCulture);
            }
        }
        
        public static string cs_ModName_ObjectCreated_fmt {
            get {
                return ResourceManager.GetString("cs_ModName_ObjectCreated_fmt", resourceCulture);
            }
        }
        
        public static string cs_ModName_ValueChanged_fmt2 {
            get {
                return ResourceManager.GetString("cs_ModName_ValueChanged_fmt2", resourceCulture);
            }
        }
        
        public static string cs_ModName_ValueChanged_fmt4 {
            get {
                return ResourceManager.GetString("cs_ModName_ValueChanged_fmt4", resourceCulture);
            }
        }
        
        public static string cs_Null {
            get {
                return ResourceManager.GetString("cs_Null", resourceCulture);
            }
        }
        
        public static string cs_ObjectListIsEmpty {
            get {
                return ResourceManager.GetString("cs_ObjectListIsEmpty", resourceCulture);
            }
        }
        
        public static string cs_ShouldBe {
            get {
                return ResourceManager.GetString("cs_ShouldBe", resourceCulture);
            }
        }
        
        public static string cs_ValueShouldBe {
            get {
                return ResourceManager.GetString("cs_ValueShouldBe", resourceCulture);
            }
        }
        
        public static string cs_ValueShouldBe_fmt {
            get {
                return ResourceManager.GetString("cs_ValueShouldBe_fmt", resourceCulture);
            }
        }
        
        public static string DBOlderProgram {
            get {
                return ResourceManager.GetString("DBOlderProgram", resourceCulture);
            }
        }
        
        public static string DeleteAllRecords {
            get {
                return ResourceManager.GetString("DeleteAllRecords", resourceCulture);
            }
        }
        
        public static string DeleteObject {
            get {
                return ResourceManager.GetString("DeleteObject", resourceCulture);
            }
        }
        
        public static string DisparateDataModelAndDataBase_fmt {
            get {
                return ResourceManager.GetString("DisparateDataModelAndDataBase_fmt", resourceCulture);
            }
        }
        
        public static string err_DeleteObject_fmt3 {
            get {
                return ResourceManager.GetString("err_DeleteObject_fmt3", resourceCulture);
            }
        }
        
        public static string err_fmt_Action {
            get {
                return ResourceManager.GetString("err_fmt_Action", resourceCulture);
            }
        }
        
        public static string err_fmt_BusinessRule {
            get {
                return ResourceManager.GetString("err_fmt_BusinessRule", resourceCulture);
            }
        }
        
        public static string err_fmt_CalcObjectList {
            get {
                return ResourceManager.GetString("err_fmt_CalcObjectList", resourceCulture);
            }
        }
        
        public static string err_fmt_CanNotApplyAction {
            get {
                return ResourceManager.GetString("err_fmt_CanNotApplyAction", resourceCulture);
            }
        }
        
        public static string err_fmt_DeleteObject {
            get {
                return ResourceManager.GetString("err_fmt_DeleteObject", resourceCulture);
            }
        }
        
        public static string err_fmt_ObjectIsNotOwnerRS {
            get {
                return ResourceManager.GetString("err_fmt_ObjectIsNotOwnerRS", resourceCulture);
            }
        }
        
        public static string err_fmt_RelationShipIsMandatory {
            get {
                return ResourceManager.GetString("err_fmt_RelationShipIsMandatory", resourceCulture);
            }
        }
        
        public static string err_fmt_RelationShipNotFound {
            get {
                return ResourceManager.GetString("err_fmt_RelationShipNotFound", resourceCulture);
            }
        }
        
        public static string err_fmt_TryCreateCalculatedObject {
            get {
                return ResourceManager.GetString("err_fmt_TryCreateCalculatedObject", resourceCulture);
            }
        }
        
        public static string err_fmt_TryDeleteUsingObject {
            get {
                return ResourceManager.GetString("err_fmt_TryDeleteUsingObject", resourceCulture);
            }
        }
        
        public static string err_fmt_TryEditCalcLink {
            get {
                return ResourceManager.GetString("err_fmt_TryEditCalcLink", resourceCulture);
            }
        }
        
        public static string err_fmt_ValueIsMandatory {
            get {
                return ResourceManager.GetString("err_fmt_ValueIsMandatory", resourceCulture);
            }
        }
        
        public static string err_fmt2_NullObjectValue {
            get {
                return ResourceManager.GetString("err_fmt2_NullObjectValue", resourceCulture);
            }
        }
        
        public static string err_fmt2_ObjectListCustomException {
            get {
                return ResourceManager.GetString("err_fmt2_ObjectListCustomException", resourceCulture);
            }
        }
        
        public static string err_fmt2_ObjectValue {
            get {
                return ResourceManager.GetString("err_fmt2_ObjectValue", resourceCulture);
            }
        }
        
        public static string err_fmt3_CustomObjectException {
            get {
                return ResourceManager.GetString("err_fmt3_CustomObjectException", resourceCulture);
            }
        }
        
        public static string err_fmt3_ObjectListCustomException {
            get {
                return ResourceManager.GetString("err_fmt3_ObjectListCustomException", resourceCulture);
            }
        }
        
        public static string err_fmt3_ObjectRSNotSpecified {
            get {
                return ResourceManager.GetString("err_fmt3_ObjectRSNotSpecified", resourceCulture);
            }
        }
        
        public static string err_frm_TryCreateCalcObject {
            get {
                return ResourceManager.GetString("err_frm_TryCreateCalcObject", resourceCulture);
            }
        }
        
        public static string err_Object_Creating_fmt {
            get {
                return ResourceManager.GetString("err_Object_Creating_fmt", resourceCulture);
            }
        }
        
        public static string err_ObjectValueChanging_fmt2 {
            get {
                return ResourceManager.GetString("err_ObjectValueChanging_fmt2", resourceCulture);
            }
        }
        
        public static string err_ObjectValueChanging_fmt3 {
            get {
                return ResourceManager.GetString("err_ObjectValueChanging_fmt3", resourceCulture);
            }
        }
        
        public static string err_ProviderNotSelected {
            get {
                return ResourceManager.GetString("err_ProviderNotSelected", resourceCulture);
            }
        }
        
        public static string err_PtoviderNotConnected {
            get {
                return ResourceManager.GetString("err_PtoviderNotConnected", resourceCulture);
            }
        }
        
        public static string err_TryChangeCalcAttr {
            get {
                return ResourceManager.GetString("err_TryChangeCalcAttr", resourceCulture);
            }
        }
        
        public static string err_TryChangeClassAttr {
            get {
                return ResourceManager.GetString("err_TryChangeClassAttr", resourceCulture);
            }
        }
        
        public static string err_TryDeleteCalcObject {
            get {
                return ResourceManager.GetString("err_TryDeleteCalcObject", resourceCulture);
            }
        }
        
        public static string err_TryDeleteDeletedObject {
            get {
                return ResourceManager.GetString("err_TryDeleteDeletedObject", resourceCulture);
            }
        }
        
        public static string err_TryEditCalcObject {
            get {
                return ResourceManager.GetString("err_TryEditCalcObject", resourceCulture);
            }
        }
        
        public static string err_TrySaveDeletedObject {
            get {
                return ResourceManager.GetString("err_TrySaveDeletedObject", resourceCulture);
            }
        }
        
        public static string err_ValueCantBeNull {
            get {
                return ResourceManager.GetString("err_ValueCantBeNull", resourceCulture);
            }
        }
        
        public static string ExportComplited {
            get {
                return ResourceManager.GetString("ExportComplited", resourceCulture);
            }
        }
        
        public static string ExportError {
            get {
                return ResourceManager.GetString("ExportError", resourceCulture);
            }
        }
        
        public static string ImportComplited {
            get {
                return ResourceManager.GetString("ImportComplited", resourceCulture);
            }
        }
        
        public static string ImportData {
            get {
                return ResourceManager.GetString("ImportData", resourceCulture);
            }
        }
        
        public static string ImportError {
            get {
                return ResourceManager.GetString("ImportError", resourceCulture);
            }
        }
        
        public static string ListCantBeEmpty {
            get {
                return ResourceManager.GetString("ListCantBeEmpty", resourceCulture);
            }
        }
        
        public static string OperationNotAppDefaultObject {
            get {
                return ResourceManager.GetString("OperationNotAppDefaultObject", resourceCulture);
            }
        }
        
        public static string ProgramOlderDB {
            get {
                return ResourceManager.GetString("ProgramOlderDB", resourceCulture);
            }
        }
        
        public static string q_fmt_DeleteObject {
            get {
                return ResourceManager.GetString("q_fmt_DeleteObject", resourceCulture);
            }
        }
        
        public static string qs_AutoCorrect {
            get {
                return ResourceManager.GetString("qs_AutoCorrect", resourceCulture);
            }
        }
        
        public static string ShowObjectsListError {
            get {
                return ResourceManager.GetString("ShowObjectsListError", resourceCulture);
            }
        }
        
        public static string ThereIsNotActiveDataModel {
            get {
                return ResourceManager.GetString("ThereIsNotActiveDataModel", resourceCulture);
            }
        }
        
        public static string ThereIsNotDataBaseInfo {
            get {
                return ResourceManager.GetString("ThereIsNotDataBaseInfo", resourceCulture);
            }
        }
        
        public static string ThereIsNotVersionInDM_fmt {
            get {
                return ResourceManager.GetString("ThereIsNotVersionInDM_fmt", resourceCulture);
            }
        }
        
        public static string UniqueConstraintViolated {
            get {
                return ResourceManager.GetString("UniqueConstraintViolated", resourceCulture);
            }
        }
        
        public static string UnitSystemDomains {
            get {
                return ResourceManager.GetString("UnitSystemDomains", resourceCulture);
            }
        }
        
        public static string VersionsDoNotMatch {
            get {
                return ResourceManager.GetString("VersionsDoNotMatch", resourceCulture);
            }
        }
        
        public static string WrongDMVersionFormat_fmt {
            get {
                return ResourceManager.GetString("WrongDMVersionFormat_fmt", resourceCulture);
            }
        }
        
        public static string WrongDSVersionFormat_fmt {
            get {
                return ResourceManager.GetString("WrongDSVersionFormat_fmt", resourceCulture);
            }
        }
        
        public static string WrongIEDataSource {
            get {
                return ResourceManager.GetString("WrongIEDataSource", resourceCulture);
            }
        }
    }
}
