#pragma warning disable 1591

namespace AuroraAndroid {
    
    
    public class Resource {
        
        public class Attribute {
            
            private Attribute() {
            }
        }
        
        public class Drawable {
            
            // aapt resource value: 0x7f020000
            public const int appicon64_64 = 2130837504;
            
            // aapt resource value: 0x7f020001
            public const int Icon = 2130837505;
            
            // aapt resource value: 0x7f020002
            public const int Splash = 2130837506;
            
            // aapt resource value: 0x7f020003
            public const int title = 2130837507;
            
            private Drawable() {
            }
        }
        
        public class String {
            
            // aapt resource value: 0x7f030000
            public const int Hello = 2130903040;
            
            // aapt resource value: 0x7f030001
            public const int ApplicationName = 2130903041;
            
            private String() {
            }
        }
        
        public class Style {
            
            // aapt resource value: 0x7f040000
            public const int Theme_Splash = 2130968576;
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
