Shader "YaoPin/FenmoTwo"
