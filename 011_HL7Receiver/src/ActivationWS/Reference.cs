namespace HL7Receiver.ActivationWS
{
	[System.Serializable]
	[System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.7.2612.0")]
	[System.Xml.Serialization.XmlType(Namespace = "http://tempuri.org/")]
	public enum ActivationResultCode
	{
		Success = 0,
		NotFoundInDB = 1,
		InvalidRegistrationCode = 2,
		TooMany = 3,
		Expired = 4,
	}

	[System.Serializable]
	[System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.7.2612.0")]
	[System.Xml.Serialization.XmlType(Namespace = "http://tempuri.org/")]
	public enum Product
	{
		Invalid = 0,
		RZDCX = 1,
		DSRSVC = 2,
		DICOMIZER = 3,
		HL7Kit = 4,
	}
}
