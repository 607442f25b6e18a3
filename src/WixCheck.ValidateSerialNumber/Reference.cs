namespace WixCheck.ValidateSerialNumber {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ValidateSerialNumber.ISerialNumberValidator")]
    public interface ISerialNumberValidator {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISerialNumberValidator/ValidateSerialNumber", ReplyAction="http://tempuri.org/ISerialNumberValidator/ValidateSerialNumberResponse")]
        int ValidateSerialNumber(string key, string serialNumber, double version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISerialNumberValidator/ValidateSerialNumber", ReplyAction="http://tempuri.org/ISerialNumberValidator/ValidateSerialNumberResponse")]
        System.Threading.Tasks.Task<int> ValidateSerialNumberAsync(string key, string serialNumber, double version);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SerialNumberValidatorClient : System.ServiceModel.ClientBase<ISerialNumberValidator>, ISerialNumberValidator {
        
        public SerialNumberValidatorClient() {
        }
        
        public SerialNumberValidatorClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SerialNumberValidatorClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SerialNumberValidatorClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SerialNumberValidatorClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public int ValidateSerialNumber(string key, string serialNumber, double version) {
            return base.Channel.ValidateSerialNumber(key, serialNumber, version);
        }
        
        public System.Threading.Tasks.Task<int> ValidateSerialNumberAsync(string key, string serialNumber, double version) {
            return base.Channel.ValidateSerialNumberAsync(key, serialNumber, version);
        }
    }
}
