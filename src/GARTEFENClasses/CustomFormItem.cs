/*
 * Holds one string key and one string value through plain get/set properties with no checks, so
 * either stays null until a caller sets it.
 */
namespace TeldaLin.GARTEFENClasses
{
    /**********************
     *  CustomFormItem Class *
     **********************/
    public class CustomFormItem
    {
        private string _FormKey;
        public string FormKey
        {
            get { return _FormKey; }
            set { _FormKey = value; }
        }

        private string _FormValue;
        public string FormValue
        {
            get { return _FormValue; }
            set { _FormValue = value; }
        }
    }
}
