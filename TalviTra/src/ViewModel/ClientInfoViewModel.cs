/*
 * Holds the phone number, password, verification code and agreement flag for a sign-in form. Every
 * setter goes through UpdateProper, so bindings hear about a property only when its value changes.
 */
namespace TalviTra.ViewModel
{
    public class ClientInfoViewModel : NotifyPropertyChangedImp
    {
        private string phoneNo = "";
        private string password = "";
        private string verificationCode = "";        
        private bool isAgree = false;        

        public string PhoneNo
        {
            get
            {
                return phoneNo;
            }

            set
            {
                UpdateProper(ref phoneNo, value);
            }
        }

        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                UpdateProper(ref password, value);
            }
        }

        public string VerificationCode
        {
            get
            {
                return verificationCode;
            }

            set
            {
                UpdateProper(ref verificationCode, value);
            }
        }       

        public bool IsAgree
        {
            get
            {
                return isAgree;
            }

            set
            {
                UpdateProper(ref isAgree, value);
            }
        }
    
        /// <summary>
        /// Takes what the sign-in answer says about the user.
        /// </summary>
        public void UserRead(module.UserAuth.TokenKeepResp user)
        {
            // Only the username is taken from the response. Assigning it through PhoneNo raises
            // PropertyChanged if it differs from the current value.
            PhoneNo = user.username;
        }
    }
}
