Shader "YaoPin/FenmoThree"
