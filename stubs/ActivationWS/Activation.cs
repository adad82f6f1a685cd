// STAND-IN for the client of the outside activation web service (a licence server that cannot be
// had here). It is compiled into HL7Receiver next to ActivationWS/Reference.cs, which holds the
// service's enums. It contacts nothing and refuses every request: no code, hash or product is
// ever activated.
namespace HL7Receiver.ActivationWS
{
    public class Activation
    {
        /// <summary>
        /// Asks the activation service to activate the product with the registration code on
        /// the computer with the given hardware hash. The stand-in always refuses.
        /// </summary>
        public ActivationResultCode Activate(Product product, string registrationCode, string hardwareHash)
        {
            return ActivationResultCode.NotFoundInDB;
        }
    }
}
